/*
 * Holds a template's name and canvas position for the nameable and movable interfaces.
 */
using Caliburn.Micro;
using Foundation.Interfaces;
using System;
using System.Windows;

namespace PMComponents.ViewModels
{
    public class ArrayTemplate : INameable, IMovable
    {
        public String Name
        {get;set;}
        public Point Location { get; set; }
    }
}
