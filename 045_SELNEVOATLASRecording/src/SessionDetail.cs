namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// A name and value written into each session a recorder records; a fixed detail is one the
    /// recorder sets itself.
    /// </summary>
    public class SessionDetail
    {
        public SessionDetail(string detailName, string detailValue, bool isFixedDetail)
        {
            DetailName = detailName;
            DetailValue = detailValue;
            IsFixedDetail = isFixedDetail;
        }

        public string DetailName { get; }

        public string DetailValue { get; }

        public bool IsFixedDetail { get; }
    }
}
