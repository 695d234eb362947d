using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NortaTec.Base;
using Microsoft.Xna.Framework.Input;

namespace NortaTec.Actions
{
    /// <summary>
    /// Instant action that calls a parameterless method when started.
    /// </summary>
    public class CallFunc : InstantAction
    {
        CallFuncNoArgs _method;

        /// <summary>
        /// CallFunc constructor with no extra parameter
        /// </summary>
        /// <param name="method">Passing in a method of signature: void Method(){} and return a CallFunc object </param>
        /// <returns>CallFunc object</returns>
        public CallFunc(CallFuncNoArgs method)
        {
            // Rejected at construction so Start never invokes a null delegate.
            if (method == null)
                throw new ArgumentNullException("method");

            _method = method;
        }

        /// <summary>
        /// Clone object
        /// </summary>
        /// <returns>Cloned CallFunc</returns>
        public override Action Clone()
        {
            // The clone shares the same delegate, so both call the same method.
            return new CallFunc(_method);
        }

        /// <summary>
        /// Run callfunc
        /// </summary>
        public override void Start()
        {
            _method();
        }

    }

    /// <summary>
    /// Like CallFunc but passes the action's Target to the method.
    /// </summary>
    public class CallFuncN : InstantAction
    {
        CallFuncSender _method;

        /// <summary>
        /// Construct 
        /// </summary>
        public CallFuncN(CallFuncSender method)
        {
            if (method == null)
                throw new ArgumentNullException("method");

            _method = method;
        }

        /// <summary>
        /// Clone
        /// </summary>
        public override Action Clone()
        {
            return new CallFuncN(_method);
        }

        public override void Start()
        {
            _method(Target);
        }
    }

    /// <summary>
    /// Passes Target plus a fixed data object, which may be null; clones share the same object.
    /// </summary>
    public class CallFuncND : InstantAction
    {
        CallFuncSenderData _method;
        object _data;

        /// <summary>
        /// Construct 
        /// </summary>
        public CallFuncND(CallFuncSenderData method, object data)
        {
            if (method == null)
                throw new ArgumentNullException("method");
            _method = method;
            _data = data;
        }

        /// <summary>
        /// Clone
        /// </summary>
        public override Action Clone()
        {
            return new CallFuncND(_method, _data);
        }

        public override void Start()
        {
            _method(Target, _data);
        }

    }
}
