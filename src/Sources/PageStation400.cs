/*
 * Four-button page station model with no logon features. It supplies only its display label and
 * the "4_preset" code that ToXml writes as Type.
 */
namespace TALDEZA.TaldeTro.Sources
{
    // Page Stations
 
    public class PageStation400 : PageStation
    {
        public PageStation400() : base(4)
        {
        }

        public override string Type
        {
            get { return "PS-400s"; }
        }



        public static string CodeModel
        {
            get { return "4_preset"; }
        }

        protected override string Model
        {
            get { return CodeModel; }
        }
    }
}
