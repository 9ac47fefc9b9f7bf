/// <summary>
/// A value published for a short time: Send sets it, Has and Get read it until its manager's second
/// Update after the send drops it.
/// </summary>
public class CustomMessage<T>
{
	private T mo_Value;
	private bool mb_Has;
	private bool mb_Fresh;

	public CustomMessage( CustomMessageManager ao_Manager )
	{
		ao_Manager.Register( Update, Clear );
	}

	public void Send( T ao_Value )
	{
		mo_Value = ao_Value;
		mb_Has = true;
		mb_Fresh = true;
	}

	public bool Has()
	{
		return mb_Has;
	}

	public T Get()
	{
		return mo_Value;
	}

	private void Update()
	{
		if ( mb_Fresh )
		{
			mb_Fresh = false;
		}
		else
		{
			Clear();
		}
	}

	private void Clear()
	{
		mb_Has = false;
		mb_Fresh = false;
		mo_Value = default( T );
	}
}
