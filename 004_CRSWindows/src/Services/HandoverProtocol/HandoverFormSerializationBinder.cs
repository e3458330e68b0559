using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.fennozo.CRS.Windows.Services.HandoverProtocol
{
    /// <summary>
    /// Maps the type names of the handover JSON ("$type": class name, no assembly) to the handover form classes.
    /// Only these classes can be read.
    /// </summary>
    public class HandoverFormSerializationBinder : ISerializationBinder
    {
        private static readonly Dictionary<string, Type> _knownTypes = new[]
        {
            typeof(FormRootNode),
            typeof(CategoryNode),
            typeof(QuestionNode),
            typeof(InformationNode),
            typeof(TemperatureMeasurementNode),
            typeof(TextAnswerNode),
            typeof(CheckboxAnswerNode),
            typeof(NestedCheckboxAnswerNode),
            typeof(DateTimeAnswerNode),
            typeof(FormSubmitModel),
            typeof(RecipientSubmitModel),
            typeof(HandoverStatus),
            typeof(RecipientStatus)
        }.ToDictionary(type => type.Name);

        public Type BindToType(string assemblyName, string typeName)
        {
            if (_knownTypes.TryGetValue(typeName, out var type))
            {
                return type;
            }

            throw new JsonSerializationException($"Unknown handover type: {typeName}");
        }

        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            typeName = serializedType.Name;
        }
    }
}
