/*
 * Lazily created singleton that reports every item as purchased and answers each purchase request
 * with an immediate Success event.
 */
using UnityEngine;

public class InAppPurchase : MonoBehaviour
{
	public enum InAppPurchaseResult
	{
		Success,
		Failed,
		Cancelled
	}
	
	public delegate void InAppPurchaseCallback(InAppPurchaseResult result);
	public event InAppPurchaseCallback PurchaseComplete;

	private static InAppPurchase instance;
	
	public static InAppPurchase Instance
	{
		get 
		{
			// The first access creates a GameObject that survives scene loads, so later accesses
			// return the same component.
			if (instance == null)
			{
				GameObject go = new GameObject("InAppPurchase");
				instance = go.AddComponent<InAppPurchase>();
				DontDestroyOnLoad(go);
			}
			return instance;
		}
	}
	
	public static bool IsPurchased()
	{
		return true;
	}
	
	public void Purchase()
	{
		if (PurchaseComplete != null)
		{
			PurchaseComplete.Invoke(InAppPurchaseResult.Success);
		}
	}
}
