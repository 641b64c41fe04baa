// Plain stand-in for the PlayFab client SDK's request and result models (the game's server, not rebuilt).
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public class GetTitleDataRequest
	{
	}

	public class GetTitleDataResult
	{
		public Dictionary<string, string> Data;
	}
}
