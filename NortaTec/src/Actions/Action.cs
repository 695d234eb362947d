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

	/// <summary>
	/// Base of every action. The ActionManager sets Target and calls Start, then Step(dt) every
	/// tick until IsDone, then Stop. Step turns time into progress t (0 to 1) for Update(t).
	/// </summary>
	public abstract class Action
	{
		public Node Target { get; set; }

		public virtual bool IsDone
		{
			get { return true; }
		}

		public virtual void Start()
		{
		}

		public virtual void Stop()
		{
		}

		public virtual void Step(float dt)
		{
		}

		public virtual void Update(float t)
		{
		}

		public virtual Action Clone()
		{
			throw new InvalidOperationException("Can't clone a " + ToString());
		}

		public virtual Action Reverse()
		{
			throw new InvalidOperationException("Can't reverse a " + ToString());
		}
	}
}
