/*
 * Produces an independent copy of a handover form tree by serializing it to JSON and deserializing
 * it again.
 */
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using com.fennozo.CRS.Windows.Services.HandoverProtocol;
using Newtonsoft.Json;

namespace com.fennozo.CRS.Windows.Extension {
    public static class HandoverFormExtensions {
        
        /// <summary>
        /// Type names are written for objects and resolved through the custom binder on the way
        /// back, so derived node types keep their concrete type in the copy.
        /// </summary>
        private static readonly JsonSerializerSettings _jsonSerializerSettings = new() {
            TypeNameHandling = TypeNameHandling.Objects,
            SerializationBinder = new HandoverFormSerializationBinder()
        };

        public static FormRootNode DeepClone( this FormRootNode source ) =>
            JsonConvert.DeserializeObject<FormRootNode>( 
                       JsonConvert.SerializeObject( source, _jsonSerializerSettings ),
                       _jsonSerializerSettings );
    }
}
