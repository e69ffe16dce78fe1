// Namespaces of the client framework that the add-in's files import without taking anything from them.
namespace Telbeno.Zalsatia.ClientFacade
{
}

namespace Telbeno.Zalsatia.Client.Services
{
}

namespace Telbeno.ZALSATIA.Manager
{
}
