/*
 * Contract for publishing untyped messages and receiving them through the Published event.
 */
using System;

namespace PelnoDor.Services
{
    public interface IMessageService
    {
        event Action<Object> Published;
        void Publish(object message);
    }
}
