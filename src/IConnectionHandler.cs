/*
 * Connection notifications: implementers raise Connected or Disconnected through the matching Fire
 * methods.
 */
using System;

namespace WebApiDemoClient
{
    public interface IConnectionHandler
    {
        event EventHandler Disconnected;

        event EventHandler Connected;

        void FireDisconnectedEvent();
        
        void FireConnectedEvent();
    }
}
