namespace Pelsara.Mirage.Client.Results
{
    /// <summary>
    /// A result that shows a card's ability taking effect.
    /// </summary>
    public interface IAbilityEffectResult
    {
    }
}
