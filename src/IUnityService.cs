/// <summary>
/// A service that is not a component: UnityServiceRunner calls Start once before its first Update,
/// then Update every frame.
/// </summary>
public interface IUnityService
{
	void Start();
	void Update();
}
