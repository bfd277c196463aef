using UnityEngine;
using System;
using System.Collections.Generic;
using PreviewLabs;

public class IAPStore
{
    public class Result
    {
        public readonly bool success;
        public readonly string errorMsg;

        public Result(bool success, string errorMsg)
		{
        	this.success = success;
        	this.errorMsg = errorMsg;
		}
    }
    
    private class IapID
    {
    	public string id;
    	public bool isRepeated;

		public IapID(string id, bool isRepeated)
		{
		   	this.id = id;
		   	this.isRepeated = isRepeated;
		}
    }

    private class Request
    {
        public string itemID;
        public IapID iapID;
        public Action<string, Result> callback;

        public Request(string itemID, IapID iapID, Action<string, Result> callback)
        {
            this.itemID = itemID;
            this.iapID = iapID;
            this.callback = callback;
        }

        public void Respond()
        {
            callback(itemID, new Result(true, string.Empty));
        }

        public void RespondWithError(string error)
        {
            callback(itemID, new Result(false, error));
        }
    }

	private static bool inited = false;
    private static Request request;
    private static IAPConfig config;
    private static Dictionary<string, int> ce;

	public static void Init()
	{
		if (inited) {
			return;
		}
		
		inited = true;
		#if (UNITY_ANDROID && !UNITY_EDITOR)
		if (Application.platform == RuntimePlatform.Android) {
			config = IAPConfig.Load("IAPMobileMM"); 
			MMPay.Init("YOUR_APP_ID", "YOUR_APP_KEY", OnInitComplete);
		}
		#endif
	}

	private static void OnInitComplete(bool success)
	{
		if (success) {
			Debug.Log("IAPStore Init Success");
		} else {
			Debug.LogError("IAPStore Init Failed");
			Application.Quit();
		}
	}

	public static void BuyItem(string itemID, Action<string, Result> callback)
    {
        request = new Request(itemID, FindIapID(itemID), callback);
        if (request.iapID == null) {
            request.RespondWithError("NotFound");
            return;
        }
        Billing(request.iapID);
    }

    static void OnBillingResult(string billingIndex, string result)
    {
        if (result == "Success") {
            request.Respond();
        } else if (result == "Cancelled") {
            request.RespondWithError("Cancelled");
        } else if (result == "Failed") {
            request.RespondWithError("Failed");
        } else {
            request.RespondWithError("Unknown+" + result);
        }
        request = null;
    }

    static void Billing(IapID iapID)
    {
		MMPay.Pay(iapID.id, 1, string.Empty, OnBillingResult);
    }

    private static IapID FindIapID(string itemID)
    {
    	IAPConfig.ItemID item = config.Get(itemID);
    	if (item == null) {
    		return null;
    	}
		return new IapID(item.iapID, item.isRepeated);
    }
}
