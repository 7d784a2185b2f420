/*
 * Holds one registration: service type, implementing type, optional key, constructor arguments and
 * lifestyle. Calls chain as Use, then a lifestyle method; the container then calls GetInstance on
 * each resolve.
 */
using System;

namespace LightIoC
{
    public class ComponentRegister
    {
        private Lifestyle lifestyle;

        private object instance;
        private object[] parameters;

        public string Key { get; set; }

        public Type Type { get; set; }
        public Type Service { get; set; }

        public Lifestyle Lifestyle
        {
            get
            {
                return lifestyle;
            }
            set
            {
                lifestyle = value;
            }
        }

        /// <summary>
        /// The arguments go to Activator.CreateInstance, which picks the constructor matching them;
        /// with no arguments the parameterless constructor is used.
        /// </summary>
        public ComponentRegister Use<T>(string key = null, params object[] para) where T : class
        {
            Type = typeof(T);
            Key = key;
            parameters = para;

            return this;
        }

        public ComponentRegister LifestyleSingleton()
        {
            Lifestyle = Lifestyle.Singleton;

            // The shared object is built now, once, so Use must run before this call to set Type
            // and parameters.
            instance = Activator.CreateInstance(Type, parameters);

            return this;
        }

        public ComponentRegister LifestyleTransient()
        {
            Lifestyle = Lifestyle.Transient;

            return this;
        }

        internal T GetInstance<T>() where T : class
        {
            // Lifestyle defaults to Transient, the first enum value, so a register with no
            // lifestyle call builds a new object each time.
            if (Lifestyle == Lifestyle.Singleton)
            {
                return instance as T;
            }
            return Activator.CreateInstance(Type, parameters) as T;
        }
    }
}
