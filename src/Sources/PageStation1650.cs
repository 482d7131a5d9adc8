namespace TALDEZA.TaldeTro.Sources
{
    public class PageStation1650 : PageStation
    {
        /// <summary>
        /// Sixteen buttons, "Button A" to "Button P", with no logon settings.
        /// </summary>
        public PageStation1650() : base(16)
        {
        }

        public override string Type
        {
            get { return "PS-1650s"; }
        }

        public static string CodeModel
        {
            get { return "16_preset"; }
        }

        protected override string Model
        {
            get { return CodeModel; }
        }
    }
}
