using System.Collections;

/// <summary>One top-up pack of the configuration's "pay_list".</summary>
public class PayItem
{
    /// <summary>The pack's number, as the charge request takes it.</summary>
    public string Id;
    public string Icon;
    /// <summary>The points the pack gives.</summary>
    public int Amount;
    /// <summary>The pack's name in the platform's store.</summary>
    public string Name;
    /// <summary>The price as shown.</summary>
    public string Price;
    /// <summary>The first-purchase bonus shown on the pack.</summary>
    public string Bouns;

    public PayItem(Hashtable data)
    {
        Id = data["id"].ToString();
        Icon = data["icon"].ToString();
        Amount = int.Parse(data["amount"].ToString());
        Name = data["name"].ToString();
        Price = data["price"].ToString();
        Bouns = data["bouns"].ToString();
    }
}
