// Stand-ins for packages the game only names in `using` directives (DOTween, Rewired, I2 Localization,
// Feel/MoreMountains, MoreUI): each namespace needs one type to exist.
namespace DG.Tweening { internal static class Placeholder { } }
namespace Rewired { internal static class Placeholder { } }
namespace I2.Loc { internal static class Placeholder { } }
namespace MoreMountains.Feedbacks { internal static class Placeholder { } }
namespace MoreMountains.Tools { internal static class Placeholder { } }
namespace MoreUI { internal static class Placeholder { } }
