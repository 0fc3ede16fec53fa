// Game server stand-in: the user's products (register, login, load the user, the user level table).
using System;
using Newtonsoft.Json.Linq;

namespace MonsterLife.Stubs
{
	public sealed partial class GameServer
	{
		private void RegisterUserProducts()
		{
			products["RegisterUser"] = RegisterUser;
			products["LoginUser"] = LoadUser;
			products["LoadTblUser"] = LoadUser;
			products["LoadMstUserList"] = request => new JObject { ["mstUserDtoList"] = Master("mstUser").DeepClone() };
		}

		/// <summary>Makes a new user from the data file's starting rows; answers the user with its new generateId.</summary>
		private JObject RegisterUser(Request request)
		{
			string generateId = Guid.NewGuid().ToString("N");
			JObject user = (JObject)newUser.DeepClone();
			JObject tblUser = (JObject)user["tblUser"];
			tblUser["publicId"] = (100000000 + users.Count + 1).ToString();
			if (request.String(1) != null) tblUser["language"] = request.String(1);
			DateTime now = Now();
			foreach (JProperty p in tblUser.Properties())
			{
				// Recovery clocks start now; a "last bought / continued" time is long past, so nothing is used up yet.
				if (p.Name.EndsWith("Datetime")) p.Value = p.Name.Contains("Buy") || p.Name.Contains("Continue") ? new DateTime(2000, 1, 1) : now;
			}
			users[generateId] = user;
			request.User = user;
			JObject mirror = (JObject)tblUser.DeepClone();
			mirror["generateId"] = generateId;
			return mirror;
		}

		/// <summary>Answers the user's row (TblUserDtoMirror) for the generateId sent; an unknown id is refused.</summary>
		private JObject LoadUser(Request request)
		{
			JObject mirror = (JObject)UserOf(request)["tblUser"].DeepClone();
			mirror["generateId"] = request.GenerateId;
			return mirror;
		}
	}
}
