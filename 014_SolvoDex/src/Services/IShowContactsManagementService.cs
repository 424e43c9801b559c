/*
 * Shows contacts management for a server connection and raises OnContactsImported for imports.
 */
using AppDataWrapperNS;
using SolvoDex.Model;
using System;
using System.Windows;


namespace SolvoDex.Services
{
    public interface IShowContactsManagementService
    {
        void Show(ServerConnection server);
        event EventHandler OnContactsImported;
    }
}
