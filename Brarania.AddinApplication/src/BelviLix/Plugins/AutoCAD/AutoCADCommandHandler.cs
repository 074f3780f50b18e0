/*
 * Connects ribbon buttons to AutoCAD commands. A button can run only when it has a non-empty Name.
 * Running it sends the button's CommandParameter to the active drawing's command line.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System;
using System.Windows.Input;
using Autodesk.Windows;

namespace BelviLix.Plugins.AutoCAD
{
    public class AutoCADCommandHandler : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return (parameter is RibbonButton && !string.IsNullOrEmpty((parameter as RibbonButton).Name));
        }
        /// <summary>
        /// Both accessors discard handlers, so the ribbon is never told to re-check CanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }
        public void Execute(object parameter)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null && parameter is RibbonButton)
            {
                RibbonButton button = parameter as RibbonButton;
                // The trailing space submits the command the way Enter would; nothing is sent when
                // no drawing is active.
                doc.SendStringToExecute(button.CommandParameter + " ", true, false, false);
            }
        }
    }
}
