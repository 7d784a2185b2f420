/*
 * Keeps registrations in a list in the order added. Resolve returns an instance from the first
 * registration matching service type and key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LightIoC
{
    public class Container : IContainer
    {
        private List<ComponentRegister> registeredComponents = new List<ComponentRegister>();

        public void Register(ComponentRegister componentRegister)
        {
            registeredComponents.Add(componentRegister);
        }

        public T Resolve<T>(string key = null) where T : class
        {
            // Keys compare with ==, so Resolve<T>() matches only registrations with a null key;
            // for duplicates, the earliest wins.
            var component = registeredComponents.FirstOrDefault(c => c.Service == typeof(T) && c.Key == key);

            if (component == null)
            {
                throw new Exception(String.Format("Type {0} could not be resolved", typeof(T).Name));
            }

            return component.GetInstance<T>();
        }
    }
}
