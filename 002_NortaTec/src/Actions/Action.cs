using System;
using NortaTec.Base;

namespace NortaTec.Actions
{
	/// <summary>
	/// Callback shapes for actions: no arguments, sender only, or sender with data.
	/// </summary>
	public delegate void CallFuncNoArgs();
	public delegate void CallFuncSender(NortaTec.Base.Node sender);
	public delegate void CallFuncSenderData(NortaTec.Base.Node sender, Object data);
}
