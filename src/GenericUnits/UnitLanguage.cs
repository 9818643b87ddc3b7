namespace GenericUnits
{
    /// <summary>
    /// Languages given to the code hierarchy leaves whose tag states no language
    /// </summary>
    public enum UnitLanguage
    {
        TT,
        UDT
    }
}
