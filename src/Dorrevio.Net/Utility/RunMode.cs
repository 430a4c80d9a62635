/*
 * Selects between default, dry-run and forced behaviour for a run.
 */
namespace Dorrevio.Net.Utility
{
    public enum RunMode
    {
        Default,
        DryRun,
        Force
    }
}
