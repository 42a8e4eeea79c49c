// The data layer's namespace, imported by several scripts; the types they use from it all live in the global namespace.
namespace ZenmevelDataLayer
{
}
