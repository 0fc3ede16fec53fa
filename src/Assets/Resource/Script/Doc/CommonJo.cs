using System;

namespace JALNEDOR {

	/// <summary>
	/// Marked Serializable so serializers can fill these public fields.
	/// </summary>
	[Serializable]
	public class CommonJo {
		public bool status;
		public bool eof;
		public string errorId;
		public string errorText;
		public DateTime serverDatetime;
	}
}
