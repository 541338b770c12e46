namespace ZenteRix.Automation.Server.Services;

public partial class AutomationServiceBase { }
