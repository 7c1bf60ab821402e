// Stands in for the Muxy SDK namespaces the game imports without using a type from them.
namespace Muxy
{
    internal class MuxyNamespace { }
}

namespace Muxy.GameLink.Model.Events
{
    internal class EventsNamespace { }
}

namespace Muxy.Sdk.Model.Poll
{
    internal class PollNamespace { }
}
