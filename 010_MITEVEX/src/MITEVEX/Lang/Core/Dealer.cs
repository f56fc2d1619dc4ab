namespace MITEVEX.Lang.Core
{
    /// <summary>
    /// Dealer codes as the analyzers store them (one byte); LangConsts compares them with the byte
    /// the callers pass (their DEALER_ENUM value cast to byte), so the values follow that enum.
    /// </summary>
    public enum Dealer : byte
    {
        GalreliaAmericas = 14,
        SynefenChina = 16,
    }

    /// <summary>
    /// Dealer codes of the other product line, same byte space as Dealer.
    /// </summary>
    public enum McDealerEnum : byte
    {
        Quaviren = 13,
    }
}
