/*
 * Declares BundleConfig, a configuration type that holds no settings.
 */
namespace Engine
{
    public class BundleConfig
    {
    }
}
