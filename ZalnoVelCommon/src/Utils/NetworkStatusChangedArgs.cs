/*
 * Declares the handler signature for events that carry NetworkStatusChangedArgs.
 */
using System;
using System.Windows;
namespace ZalnoVel.Common.Utils
{
    public delegate void NetworkStatusChangedHandler(Object sender, NetworkStatusChangedArgs e);
}
