// Five files import this namespace (NativeUtils, NewsClien, ObstacleBasic, MusicManager, LiveOps). The extension classes
// themselves (Extensions*.cs beside this file) are in the global namespace, where the other files find them without an import.
namespace ExtensionMethods
{
}
