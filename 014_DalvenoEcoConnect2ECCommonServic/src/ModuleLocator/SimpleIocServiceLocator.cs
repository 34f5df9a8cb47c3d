/*
 * Serves ServiceLocator.Current (the CommonServiceLocator 1.0 namespace the code imports) from MVVM
 * Light's SimpleIoc.Default, which is built against CommonServiceLocator 2. A type that is not
 * registered gives null, which is what the callers' null checks after GetInstance expect.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect2.ECCommonServices.ModuleLocator
{
    public sealed class SimpleIocServiceLocator : ServiceLocatorImplBase
    {
        protected override object DoGetInstance(Type serviceType, string key)
        {
            try
            {
                return key == null ? SimpleIoc.Default.GetInstance(serviceType) : SimpleIoc.Default.GetInstance(serviceType, key);
            }
            catch (CommonServiceLocator.ActivationException)
            {
                return null;
            }
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return SimpleIoc.Default.GetAllInstances(serviceType);
        }
    }
}
