namespace ZenteRix.Api.Work
{
    public class TimerUpdateableBase
    {
    }
}
