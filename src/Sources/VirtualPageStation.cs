namespace TALDEZA.TaldeTro.Sources
{
    /// <summary>
    /// A page station of the design with no hardware; its button count comes from the design.
    /// </summary>
    public class VirtualPageStation : PageStation
    {
        public VirtualPageStation(int fixedCount) : base(fixedCount)
        {
        }

        public override string Type
        {
            get { return "Virtual"; }
        }

        public static string CodeModel
        {
            get { return "virtual"; }
        }

        protected override string Model
        {
            get { return CodeModel; }
        }
    }
}
