namespace TextYomerun
{
    /// <summary>
    /// One installed voice as the voice list shows it.
    /// </summary>
    public class VoiceInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Gender { get; set; }
    }
}
