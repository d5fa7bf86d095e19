/*
 * Wraps a single file for reading or writing text one line at a time. Open resolves the name to a
 * path and creates either a reader or a writer. ReadLine or WriteLine must then match the mode
 * that was opened, and Close releases everything.
 */
using System.IO;
using UnityEngine;

namespace HotFix_Common
{
    public class MyFileStream
    {
        FileStream file;
        StreamReader st;
        StreamWriter sw;

        /// <summary>
        /// Read mode returns false when the file does not exist. Write mode creates the file or
        /// empties an existing one. Any other FileAccess value, such as ReadWrite, opens nothing
        /// and returns false.
        /// </summary>
        public bool Open(string FileName, FileAccess Mode)
        {
            bool b = false;
            string Path = PathForDocumentsFile(FileName);
            if (Mode == FileAccess.Read)
            {
                if (File.Exists(Path))
                {
                    file = new FileStream(Path, FileMode.Open, FileAccess.Read);
                    if (file != null)
                    {
                        st = new StreamReader(file);
                        b = true;
                    }

                }
            }
            else if (Mode == FileAccess.Write)
            {
                file = new FileStream(Path, FileMode.Create, FileAccess.Write);
                if (file != null)
                {
                    sw = new StreamWriter(file);
                    b = true;
                }

            }
            return b;
        }

        /// <summary>
        /// This needs a successful Open in Read mode first; otherwise st is null.
        /// </summary>
        public string ReadLine()
        {
            return st.ReadLine();
        }

        public void WriteLine(string Line)
        {
            sw.WriteLine(Line);
        }

        public void Close()
        {
            // The reader and writer are closed before the stream they wrap, and each field is set
            // to null. That lets Close be called again and lets Open be used afresh.
            if (st != null)
            {
                st.Close();
                st = null;
            }

            if (sw != null)
            {
                sw.Close();
                sw = null;
            }

            if (file != null)
            {
                file.Close();
                file = null;
            }
        }

        public string PathForDocumentsFile(string filename)
        {
            // With a single argument, Path.Combine returns the streaming-assets path unchanged.
            return Path.Combine(ResourcePathManager.Instance.GetStreamingAssetsPath(filename));
        }
    }
}
