/*
 * Module exception whose source is always "mrg", followed on a new line by any source the caller
 * supplies.
 */
using System;
using Renrato.Sdk.Base;

namespace mrg {
	public class mrgException : SDKException {
		const string MRG_EXCEPTION_SOURCE = "mrg";
		public mrgException(int plErrorNumber, string psMessage) : base(plErrorNumber, MRG_EXCEPTION_SOURCE, psMessage) {}
		public mrgException(int plErrorNumber, string psSource, string psMessage) : base(plErrorNumber, MRG_EXCEPTION_SOURCE + Environment.NewLine + psSource, psMessage) {}
	}
}
