using System;
using Beldera.JSONBase;
using Newtonsoft.Json;

namespace Beldera.Challenges {
    /// <summary>
    /// A challenge record of the JSON database. Type says what is to be done and how it is paid;
    /// userData counts how many times the player has completed it, which raises its goal.
    /// </summary>
    [Serializable]
    public class Challenge : StorableWithUserDataInt<Challenge> {
        public Type Type;

        /// <summary>
        /// Times the challenge was dropped because nothing could be picked for it.
        /// </summary>
        [NonSerialized, JsonIgnore]
        public int userData2;
    }
}
