/*
 * Enumerates four outcomes a dialog can report: positive, negative, neutral or canceled.
 */
namespace MeltaRo
{
    public enum DialogResult
    {
        Positive,
        Negative,
        Neutral,
        Canceled
    }
}
