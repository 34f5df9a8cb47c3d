/*
 * Marks the method that raises PropertyChanged, so that code analysis tools can check the property
 * names passed to it. It carries no behaviour.
 */
using System;

namespace Dalveno.EcoConnect2.ECIdentityManager.Annotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
