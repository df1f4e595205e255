namespace Engine
{
    /// <summary>
    /// One row of the paytable screen; Symbol is null for image or text rows.
    /// </summary>
    public class PaytableEntry
    {
        public string Type { get; set; }
        public Symbol Symbol { get; set; }
        public string Image { get; set; }
        public string Text { get; set; }
    }
}
