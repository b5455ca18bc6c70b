/*
 * Base buff description: name, text and image name, which is "default" unless set.
 */
using System;

namespace Architecture
{
    [Serializable]
    public class BuffData
    {
        public string name;
        public string description;
        public string imageName = "default";
    }
}
