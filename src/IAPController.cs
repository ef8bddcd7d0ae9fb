using System.Collections.Generic;

public abstract class IAPController
{
	private static IAPController _instance;
	/// <summary>
	/// Lazily creates a single UnityIAPController behind a ParentalGateWrapper, so a pack is bought
	/// only after the parental gate.
	/// </summary>
	public static IAPController Get()
	{
		if(_instance == null)
		{
			_instance = new ParentalGateWrapper(new UnityIAPController());
		}
		return _instance;
	}

	public abstract void Init(IEnumerable<IiapID> products, IPurchaseProcessor processor);

	public abstract void ProcessPurchase(string id);

	/// <summary>
	/// Defaults to not ready; subclasses override to report availability.
	/// </summary>
	public virtual bool ready
	{
		get {
			return false;
		}
		protected set {
		}
	}
	
	public abstract string GetPrice(string id);

	public abstract void Restore();
}
