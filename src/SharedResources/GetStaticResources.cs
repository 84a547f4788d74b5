/*
 * Keeps a user project name in a static property shared across the process.
 */
namespace GalreRo.SharedResources
{
    public static class GetStaticResources
    {
        public static string UserProjectName { get; set; }
    }
}
