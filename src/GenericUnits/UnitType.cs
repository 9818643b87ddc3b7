namespace GenericUnits
{
    /// <summary>
    /// Kinds of units (POUs) handled by the importers. The names are the tag names
    /// of the blocks in a code hierarchy, matched without case
    /// </summary>
    public enum UnitType
    {
        UNKNOWN,
        OB,
        FB,
        FC,
        DB,
        TT,
        UDT
    }
}
