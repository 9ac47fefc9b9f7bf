/// <summary>
/// A component that holds one or more serializable 2D grids (Array2D) and lets an editor read and
/// write them by index.
/// </summary>
public interface ICanContainArray2D<T>
{
	T GetSerializableArray2D(int aIndex);
	void SetSerializableArray2D(T aArray);
}
