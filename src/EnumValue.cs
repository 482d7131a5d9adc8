namespace TALDEZA.TaldeTro
{
    /// <summary>
    /// One enum member for display: its description and its value.
    /// </summary>
    public class EnumValue
    {
        public string Label { get; set; }
        public object Value { get; set; }
    }
}
