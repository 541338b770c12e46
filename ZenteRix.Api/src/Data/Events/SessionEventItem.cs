namespace ZenteRix.Api.Data.Events
{
    public class SessionEventItem
    {
    }
}
