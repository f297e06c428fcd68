namespace Tormeto.SP.UI.Analys.ViewModel
{
  /// <summary>
  /// Operatorer som kan användas för att gruppera filter.
  /// </summary>
  public enum GroupOperator
  {
    /// <summary>
    /// And has value 0, so it is the default for an unset operator.
    /// </summary>
    And, Or
  }
}
