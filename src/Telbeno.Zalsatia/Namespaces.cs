// Namespaces that files of the add-in only `using` and take nothing from. Declaring them once lets those
// using directives compile; they hold no types.

namespace Telbeno.Zalsatia.Outlook.Controls { }

namespace Telbeno.Zalsatia.Outlook.ErrorHandler { }

namespace Telbeno.Zalsatia.Outlook.Lmo { }

namespace Telbeno.Zalsatia.Outlook.ManualCheck { }

namespace Telbeno.Zalsatia.Outlook.Properties { }

namespace Telbeno.Zalsatia.Outlook.Selection { }

namespace Telbeno.Zalsatia.Outlook.Xml { }

namespace Telbeno.Zalsatia.CommunicationModel { }

namespace Telbeno.Zalsatia.Exceptions.Service { }

namespace Telbeno.Zalsatia.Push { }

namespace Telbeno.Zalsatia.Push.ServiceProxy { }

namespace LN.LMO.Shared.Contracts.Data { }

namespace LN.LMO.Shared.Contracts.Common { }
