namespace ZenteRix.Api
{
    /// <summary>
    /// The filter applied to a parameter's values (None: the values as recorded).
    /// </summary>
    public enum FilterType
    {
        None
    }
}
