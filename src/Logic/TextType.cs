namespace BusLink2.Logic
{
    /// <summary>
    /// The text type it can be text itself or a tag to use another type
    /// </summary>
    public enum TextType
    {
        Text,
        Tag
    }
}
