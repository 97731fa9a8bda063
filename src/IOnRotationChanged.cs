/// <summary>
/// Told each frame while its object is turned by a parent's animation (see ConvertRotator).
/// </summary>
public interface IOnRotationChanged
{
	/// <summary>
	/// Runs on every frame of the turn, so implementations should stay light.
	/// </summary>
	void OnRotationChanged();
}
