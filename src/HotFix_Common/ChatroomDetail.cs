/*
 * Plain holder for one chat message: the sender's guid, name, head and frame, plus the text and
 * its channel number. The empty constructor leaves Content as an empty string.
 */
using System;
using UnityEngine;

namespace HotFix_Common
{
    public class ChatroomDetail
    {
        public ChatroomDetail(int head, int frame, int guid, string content, string name, int channel)
        {
            this.Head = head;
            this.Name = name;
            this.Frame = frame;
            this.Content = content;
            this.Guid = guid;
            this.Channel = channel;
        }

        public ChatroomDetail()
        {
        }

        public int Guid { get; set; }
        public string Name { get; set; }
        public int Frame { get; set; }

        public int Head { get; set; }

        public string Content = "";

        public int Channel { get; set; }

    }
}
