/*
 * Hands each published object straight to every current Published subscriber on the caller's
 * thread; with no subscribers Publish does nothing.
 */
using System;
using System.ComponentModel.Composition;

namespace PelnoDor.Services
{
    [Export(typeof(IMessageService))]
    public class MessageService : IMessageService
    {
        public event Action<object> Published;

        public void Publish(object message)
        {
            var handler = Published;
            if (handler != null)
                handler(message);
        }
    }
}
