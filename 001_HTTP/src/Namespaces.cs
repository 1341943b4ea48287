// Namespaces of the game's own that its files import and no file fills.
namespace GameEnums {}
namespace Extention {}
namespace BiasedUtility {}
namespace Widgets {}
