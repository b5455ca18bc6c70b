/*
 * Window component placed by WindowManager: it serves its ViewMono, its layer size limitation,
 * whether it is important (important windows keep their layer when unimportant layers are closed)
 * and which window types may not share its layer. The ViewMono is cached in Awake, so GetViewMono
 * returns null before then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Architecture
{
    [RequireComponent(typeof(ViewMono))]
    public class WindowMono : MonoBehaviour, IWindow
    {
        private ViewMono _viewMono;

        [SerializeField] private WindowLayerSizeLimitation windowLayerSizeLimitation; 
        [SerializeField] private bool important;
        
        [SerializeField] public List<string> DisallowTypesOnSameLayer;

        bool CanShowDisallowTypesOnSameLayerField =>
            windowLayerSizeLimitation != WindowLayerSizeLimitation.SINGLE;

        /// <summary>
        /// Yields the short Name, without namespace, of each loaded type whose interfaces include
        /// IWindow, the same form CanJoinOnLayerWindowOfType compares against.
        /// </summary>
        IEnumerable GetAssemblyTypesInheritingWindow()
        {
            var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var assembly in allAssemblies)
            {
                var types = assembly.GetTypes();
                
                foreach (var type in types)
                {
                    if (type.GetInterfaces().Contains(typeof(IWindow)))
                    {
                        yield return type.Name;
                    }
                }
            }
        }

        void Awake()
        {
            _viewMono = GetComponent<ViewMono>();
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        public ViewMono GetViewMono()
        {
            return _viewMono;
        }

        public WindowLayerSizeLimitation GetWindowLayerSizeLimitation() => windowLayerSizeLimitation;

        /// <summary>
        /// Compares each entry through EqualsEx with the short type name, so an entry reading
        /// "ShopWindow" refuses any type named ShopWindow whatever its namespace.
        /// </summary>
        public bool CanJoinOnLayerWindowOfType(Type type) =>
            DisallowTypesOnSameLayer.Any(e => e.EqualsEx(type.Name)) == false;

        public bool IsImportant() => important;
    }
}
