/*
 * Stands in as the IAPController for Android with no working store: each of its four overrides
 * throws NotImplementedException, so any Init, ProcessPurchase, GetPrice or Restore call fails at
 * once.
 */
using System;
using System.Collections.Generic;

public class AndroidIAPController : IAPController
{

	public AndroidIAPController()
	{
		
	}
	public override void Init(IEnumerable<IiapID> products, IPurchaseProcessor processor)
	{
		throw new NotImplementedException("Android IAP not implemented yet!");
	}

	public override void ProcessPurchase(string id)
	{
		throw new NotImplementedException("Android IAP not implemented yet!");
	}

	public override string GetPrice(string id)
	{
		throw new NotImplementedException("Android IAP not implemented yet!");
	}

	public override void Restore()
	{
		throw new NotImplementedException("Android IAP not implemented yet!");
	}
}
