/*
 * Holds loosely typed objects passed between scenes and looks them up by type. AddPayload appends,
 * and AddPayloadAndCleanPreviousTypes replaces objects of the exact same runtime type. GetPayload
 * reads the first object assignable to the requested type, and GetPayloadAndClear reads it and
 * removes it. Initialize empties the list, and the property creates it lazily, so calls made
 * before Initialize still work.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Zenject;

namespace Architecture
{
    public class PayloadController : IInitializable
    {

        private List<object> _scenePayload;

        private List<object> scenePayload
        {
            // The getter never returns null, even after the setter is given null.
            get => _scenePayload ?? (_scenePayload = new List<object>());
            set => _scenePayload = value;
        }

        public void Initialize()
        {
            scenePayload = new List<object>();
        }


        internal List<object> GetPayloads()
        {
            return scenePayload;
        }

        [CanBeNull]
        public TReturnType GetPayloadAndClear<TReturnType>()
        {
            // Matching uses is, so asking for a base type or an interface returns the first
            // instance of any subtype; with no match, default is returned.
            var payload = scenePayload.Where(e => e is TReturnType).Cast<TReturnType>().FirstOrDefault();
            scenePayload.Remove(payload);
            return payload;
        }

        public TReturnType GetPayload<TReturnType>()
        {
            return scenePayload.Where(e => e is TReturnType).Cast<TReturnType>().FirstOrDefault();
        }
        
        public void AddPayload(object payload)
        {
            if (scenePayload == null)
                scenePayload = new List<object>();

            scenePayload.Add(payload);
        }

        public void AddPayloadAndCleanPreviousTypes(object payload)
        {
            if (scenePayload == null)
                scenePayload = new List<object>();

            
            // Matches are gathered first and removed afterwards, because List.ForEach throws if
            // the list changes while it iterates.
            var foundPayload = new List<object>();
            scenePayload.ForEach(element =>
            {
                // Compares exact types, unlike the is lookups: adding a Derived object removes
                // earlier Derived objects but keeps Base ones.
                if (element.GetType() == payload.GetType())
                    foundPayload.Add(element);
            });

            foundPayload.ForEach(e =>
            {
                scenePayload.Remove(e);
            });

            scenePayload.Add(payload);
        }
    }
}
