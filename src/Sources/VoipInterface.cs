namespace TALDEZA.TaldeTro.Sources
{
    /// <summary>
    /// A VoIP interface that pages with a priority and its available commands.
    /// </summary>
    public class VoipInterface : Hardware
    {
        public override string Type
        {
            get { return "VoIP"; }
        }
    }
}
