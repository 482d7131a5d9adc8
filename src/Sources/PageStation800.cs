/*
 * Eight-button page station model, with buttons A through H. It adds only its display label and
 * the "8_preset" code that ToXml writes as the station Type.
 */
namespace TALDEZA.TaldeTro.Sources
{
    /*
    * 
    * PageStation800
    * 
    */
    public class PageStation800 : PageStation
    {
        public PageStation800() : base(8)
        {
        }

        public override string Type
        {
            get { return "PS-800s"; }
        }

        public static string CodeModel
        {
            get { return "8_preset"; }
        }

        protected override string Model
        {
            get { return CodeModel; }
        }
    }
}
