// Stand-in for DOTween (DG.Tweening.TweenCallback): the callback of a tween or sequence.
namespace DG.Tweening
{
	public delegate void TweenCallback();
}
