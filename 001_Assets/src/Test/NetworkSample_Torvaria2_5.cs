/*
 * Runs a two-step server sample on start. It points Config at the development login path and
 * requests a guest login, and after a successful login it requests hero information and logs each
 * hero.
 */
using UnityEngine;
using System.Collections.Generic;
using Fensanix;
using Torvaria;
using Torvaria.Net;
using Torvaria.Net.Request;
using Torvaria.Msg;

using LitJson;

namespace Test
{
	public class NetworkSample_Torvaria2_5 : BaseApp
	{
		enum	RequestID
		{
	        GuestLogin = 0,
		}

		private void RequestTest()
		{
			NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Hero.Information(), OnResponseTest);
		}
		
		private void OnResponseTest(ResultRequestServer _msg)
		{
	        // LitJson maps the heros object into a dictionary keyed by its property names.
	        Dictionary<string, Torvaria.ServerDataScheme.Hero> clist = LitJson.JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Hero>>(_msg.data["heros"].ToJson());
			
			foreach(KeyValuePair<string, Torvaria.ServerDataScheme.Hero> _c in clist)
			{
				Debug.Log(_c.Key + ": " + _c.Value.table_id);
			}
		
		}

	    private void OnResponseGuestLogin(ResultRequestServer _msg)
	    {
	        // The hero request goes out only when CheckErrorMsg accepts the login result.
	        if (Response.CheckErrorMsg(_msg.error, _msg.result) == false)
	            return;
			
			RequestTest();
	    }
		
		protected override void OnStart()
		{
			Config.ServerPath	= Config.devServerLoginPath;
			
			NetworkProcessor.Inst.Request(new GuestLogin("sampleguest2222"), OnResponseGuestLogin);
		}
	}
}
