namespace Galnevex.InwestorBudowlany.Data
{

  /// <summary>
  /// Biblioteka funkcji i procedur używanych przez biblioteki InwestorBudowlany.
  /// </summary>

  public class Biblioteka
  {
    
    /// <summary>
    /// Waluta obowiązująca w systemie.
    /// </summary>

    public static string Waluta
    {
      // The "zł" fallback matches the default set in InwestorBudowlany.SetDefaultSettings; keep
      // both values the same.
      get { return Galnevex.Library.Data.Settings.ReadString("Aplikacja", "Waluta", "zł"); }
    }

    /// <summary>
    /// Znak walury wyświetlany po polu z kwotą.
    /// </summary>

    public static string JednostkaWaluta
    {
      // With the default currency this yields " [zł]"; the leading space separates it from the
      // amount before it.
      get { return " [" + Waluta + "]"; }
    }
  
  } // Biblioteka

} // namespace Galnevex.InwestorBudowlany.Data
