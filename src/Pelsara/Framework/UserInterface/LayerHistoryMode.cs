/*
 * Three modes: Record, IgnoreInLayer and Ignore, for layer history.
 */
namespace Pelsara.Framework.UserInterface
{
    public enum LayerHistoryMode
    {
        Record,
        IgnoreInLayer,
        Ignore
    }
}
