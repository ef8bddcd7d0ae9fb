/*
 * Wraps another IAPController so that a purchase has to pass the parental gate. Init, GetPrice and
 * Restore go straight to the wrapped controller. ProcessPurchase instead registers an action on
 * ParentalGateBinding, shows the gate, and forwards the id only when the gate reports success; the
 * action then clears itself.
 */
using System.Collections.Generic;

public class ParentalGateWrapper : IAPController
{
	private IAPController controller; 
	public ParentalGateWrapper(IAPController controller)
	{
		this.controller = controller;
	}
	public override void Init(IEnumerable<IiapID> products, IPurchaseProcessor processor)
	{
		controller.Init(products, processor);
	}

	public override void ProcessPurchase(string id)
	{
		ParentalGateBinding.ChangeAction(delegate(bool success) {
			if(success)
				PerformProcessPurchase(id);
			ParentalGateBinding.ChangeAction(null);
		});
		ParentalGateBinding.Show();
	}

	void PerformProcessPurchase(string id)
	{
		controller.ProcessPurchase(id);
	}

	public override string GetPrice(string id)
	{
		return controller.GetPrice(id);
	}

	public override void Restore()
	{
		controller.Restore();
	}
}
