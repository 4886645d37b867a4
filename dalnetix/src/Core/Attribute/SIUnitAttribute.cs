namespace dalnetix.Core.Attribute
{
    /// <summary>
    /// Unit symbol of an enum member, with an optional short symbol.
    /// </summary>
    public sealed class SIUnitAttribute : System.Attribute
    {
        public SIUnitAttribute(string symbol, string shortSymbol = null)
        {
            Symbol = symbol;
            ShortSymbol = shortSymbol;
        }

        public string Symbol { get; private set; }

        public string ShortSymbol { get; private set; }
    }
}
