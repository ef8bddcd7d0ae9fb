/*
 * Simulates a store with no backend: Init keeps the purchase processor, ProcessPurchase reports
 * each id back to it as completed with true (so Init must run first), GetPrice returns a fixed
 * label and Restore does nothing.
 */
using System.Collections.Generic;

public class DummyIAPController : IAPController
{

	private IPurchaseProcessor processor;

	public DummyIAPController()
	{
	}
	public override void Init(IEnumerable<IiapID> products, IPurchaseProcessor processor)
	{
		this.processor = processor;
	}

	public override void ProcessPurchase(string id)
	{
		processor.PurchaseCompleted(id, true);
	}

	public override string GetPrice(string id)
	{
		return "DUMMY 0 ¥";
	}

	public override void Restore()
	{
	}
}
