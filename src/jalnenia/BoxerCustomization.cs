/*
 * Holds a boxer's nine look and outfit parts, each created non-null. Reading parts builds a new
 * list of those same objects every time, and it is left out of JSON so the parts are not saved
 * twice. Replacing an entry in that list does not replace the field.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace jalnenia
{
    [Serializable]
    public class BoxerCustomization
    {
        public BoxerPart head = new BoxerPart();
        public BoxerPart hair = new BoxerPart();
        public BoxerPart body = new BoxerPart();
        public BoxerPart gloves = new BoxerPart();
        public BoxerPart trunks = new BoxerPart();
        public BoxerPart boots = new BoxerPart();
        public BoxerPart sportsbra = new BoxerPart();
        public BoxerPart tattooArm = new BoxerPart();
        public BoxerPart bandagesArm = new BoxerPart();

        /// <summary>
        /// Every part above (the same objects), for changing them all at once.
        /// </summary>
        [JsonIgnore]
        public List<BoxerPart> parts => new List<BoxerPart> { head, hair, body, gloves, trunks, boots, sportsbra, tattooArm, bandagesArm };
    }
}
