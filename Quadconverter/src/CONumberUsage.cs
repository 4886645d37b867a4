namespace Quadconverter
{
    /// <summary>
    /// Numbers passed to Converter.LogCOMappingError that tell the calling site apart; 1 to 6 are
    /// used inline.
    /// </summary>
    internal static class CONumberUsage
    {
        internal const int DeviceVisible = 7;
    }
}
