// Stand-in for Zenject: [Inject] on fields, properties and methods of any access (base classes too),
// IInitializable, and a small container that the host uses as an installer would: bind instances and
// single instances under their types and interfaces, resolve, inject objects and each loaded scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public sealed class InjectAttribute : Attribute
    {
        public bool Optional { get; set; }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public class DiContainer
    {
        private readonly Dictionary<Type, Func<object>> _bindings = new Dictionary<Type, Func<object>>();
        private readonly List<Func<object>> _order = new List<Func<object>>();

        public DiContainer() => BindInstance(this);

        /// <summary>Binds the instance under its own type, its base classes and its interfaces.</summary>
        public DiContainer BindInstance<T>(T instance)
        {
            Bind(instance.GetType(), () => instance);
            return this;
        }

        /// <summary>Binds one lazily made instance of T under T, its base classes and its interfaces (AsSingle).</summary>
        public DiContainer BindSingle<T>() where T : class
        {
            object single = null;
            Bind(typeof(T), () => single ??= Instantiate(typeof(T)));
            return this;
        }

        private void Bind(Type type, Func<object> provider)
        {
            _order.Add(provider);
            foreach (var key in type.GetInterfaces().Concat(Ancestry(type))) _bindings[key] = provider;
        }

        private static IEnumerable<Type> Ancestry(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) yield return t;
        }

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (_bindings.TryGetValue(type, out var provider)) return provider();
            throw new ZenjectException($"Unable to resolve '{type.Name}'.");
        }

        public object Instantiate(Type type)
        {
            var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            var instance = ctor == null
                ? Activator.CreateInstance(type, true)
                : ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            Inject(instance);
            return instance;
        }

        /// <summary>Fills the [Inject] fields and properties, then calls the [Inject] methods, base classes first.</summary>
        public void Inject(object target)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var type in Ancestry(target.GetType()).Reverse())
            {
                foreach (var member in type.GetMembers(flags).Where(m => m.IsDefined(typeof(InjectAttribute))))
                {
                    bool optional = member.GetCustomAttribute<InjectAttribute>().Optional;
                    switch (member)
                    {
                        case FieldInfo field:
                            if (!optional || _bindings.ContainsKey(field.FieldType)) field.SetValue(target, Resolve(field.FieldType));
                            break;
                        case PropertyInfo property:
                            if (!optional || _bindings.ContainsKey(property.PropertyType)) property.SetValue(target, Resolve(property.PropertyType));
                            break;
                    }
                }
                foreach (var method in type.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute))))
                {
                    method.Invoke(target, method.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
                }
            }
        }

        /// <summary>Injects every component of the object and its children.</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var component in gameObject.GetComponentsInChildren<Component>(true)) Inject(component);
        }

        /// <summary>From now on, injects each scene that loads before its objects wake, as a SceneContext does.</summary>
        public void InjectLoadedScenes()
        {
            SceneManager.sceneBuilt += scene =>
            {
                foreach (var root in scene.GetRootGameObjects()) InjectGameObject(root);
            };
        }

        /// <summary>Calls Initialize once on each bound IInitializable, in the order of binding.</summary>
        public void Initialize()
        {
            foreach (var initializable in _order.Select(p => p()).OfType<IInitializable>().Distinct().ToList())
            {
                initializable.Initialize();
            }
        }
    }
}
