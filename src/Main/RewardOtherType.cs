/// <summary>The role property a reward of type other (ROLE_PROPERTY) gives, its id.</summary>
public enum RewardOtherType
{
    gold = 1,
    stone = 2,
    money = 3
}
