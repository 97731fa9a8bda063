// Stand-in for DOTween (DG.Tweening.Core.DOGetter/DOSetter): read and write the tweened value for DOTween.To.
namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);
}
