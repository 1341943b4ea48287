// Namespaces of the game's own that its files import and no file fills.
namespace WJson {}
namespace WJsonData {}
