namespace Sony.VFTV.VEPDefinition
{
    /// <summary>
    /// A content of the video engine.
    /// </summary>
    public interface IVideoItem
    {
    }
}
