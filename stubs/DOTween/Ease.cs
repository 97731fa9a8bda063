// Stand-in for DOTween (DG.Tweening.Ease): the ease curves the game names.
namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		OutQuint,
		InExpo,
		OutExpo,
		InCirc,
		OutCirc,
		InOutCirc,
		OutBack,
		InOutBack,
		OutBounce
	}
}
