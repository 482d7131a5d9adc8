namespace TALDEZA.TaldeTro
{
    /// <summary>
    /// A view that names the help topic shown for it.
    /// </summary>
    public interface IHelpItem
    {
        string HelpLink { get; }
    }
}
