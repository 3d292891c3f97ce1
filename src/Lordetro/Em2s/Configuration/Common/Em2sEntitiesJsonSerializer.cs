/*
 * Builds one Json.NET settings object per instance and uses it for every write and read, so entity
 * JSON goes both ways through the same binder and contract resolver. The resolver decides each
 * property: members of types that are not IObjectBase keep default handling. On object types,
 * unvisited members are dropped, references get the trimmed name and the reference converter, and
 * entity collections get the collection converter. The collection converter writes each item
 * through the reference converter.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Geography;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Writes entities as JSON under their properties' own names, with "$type" holding the full name
/// of the entity type so that reading as <see cref="EntityBase"/> gives the concrete type. An entity
/// reference is stored under its property name without the "Reference" suffix, as
/// {"Id":{"Value":"guid"}}; a reference collection as an array of these. Only the properties that
/// <see cref="ConfigurationPersistableObjectVisitorContext"/> visits are written.
/// </summary>
public class Em2sEntitiesJsonSerializer
{
    private readonly JsonSerializerSettings settings;

    public Em2sEntitiesJsonSerializer(IModelMetadata modelMetadata, ITextGeometryServices textGeometryServices, bool indented)
    {
        // TypeNameHandling.Auto writes "$type" only where a runtime type differs from the declared
        // type, so nested entities held under a base-typed property get it as well. ReadAhead
        // buffers each object so that "$type" is found wherever it sits.
        this.settings = new JsonSerializerSettings
        {
            Formatting = indented ? Formatting.Indented : Formatting.None,
            TypeNameHandling = TypeNameHandling.Auto,
            // PostgreSQL's jsonb does not keep "$type" first.
            MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
            SerializationBinder = new ModelTypesBinder(modelMetadata),
            ContractResolver = new EntityContractResolver(),
        };
    }

    public string WriteJson(object document)
    {
        // Declaring the root as EntityBase makes Auto emit "$type" on any entity of a derived
        // type. For other documents, null keeps the runtime type as the declared type, so their
        // root gets no "$type".
        return JsonConvert.SerializeObject(document, document is EntityBase ? typeof(EntityBase) : null, this.settings);
    }

    /// <summary>
    /// The same settings let T be EntityBase and still yield the concrete class named in "$type".
    /// The JSON literal null comes back as null despite the non-nullable return type.
    /// </summary>
    public T ReadJson<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json, this.settings)!;
    }

    public object ReadJson(Type type, string json)
    {
        return JsonConvert.DeserializeObject(json, type, this.settings)!;
    }

    /// <summary>
    /// Names types by their full name and finds them among the model types.
    /// </summary>
    private sealed class ModelTypesBinder(IModelMetadata modelMetadata) : ISerializationBinder
    {
        /// <summary>
        /// The assembly name is ignored. Every lookup walks all model types, takes the first with
        /// an equal FullName, and throws for any other name, so "$type" only ever creates model
        /// types.
        /// </summary>
        public Type BindToType(string? assemblyName, string typeName)
        {
            return modelMetadata.Types.Select(type => type.ClrType).FirstOrDefault(type => type.FullName == typeName)
                   ?? throw new JsonSerializationException($"The type {typeName} is not a model type.");
        }

        public void BindToName(Type serializedType, out string? assemblyName, out string? typeName)
        {
            // A null assembly name leaves "$type" as the bare full name, which is exactly what
            // BindToType compares.
            assemblyName = null;
            typeName = serializedType.FullName;
        }
    }

    private sealed class EntityContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Anchored at the end, so only a trailing suffix is removed: "OwnerReference" becomes
        /// "Owner", while "ReferenceCode" stays as it is.
        /// </summary>
        private static readonly Regex TrimReferenceRegEx = new("Reference$", RegexOptions.Compiled);

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // Other objects (query parameters, for example) are written as Json.NET does by default.
            if (!typeof(IObjectBase).IsAssignableFrom(member.DeclaringType))
            {
                return property;
            }

            // Fields, and any property the visitor context does not visit, are left out of both
            // writing and reading.
            if (member is not PropertyInfo propertyInfo || !ConfigurationPersistableObjectVisitorContext.Instance.Visits(propertyInfo))
            {
                property.Ignored = true;
            }
            else if (ConfigurationPersistableObjectVisitorContext.IsReference(propertyInfo.PropertyType))
            {
                // The reference test runs before the collection test, so a type that matches both
                // gets reference handling.
                property.PropertyName = TrimReferenceRegEx.Replace(propertyInfo.Name, string.Empty);
                property.Converter = EntityReferenceConverter.Instance;
            }
            else if (TypeHelper.IsEntityCollection(propertyInfo.PropertyType))
            {
                property.Converter = EntityCollectionConverter.Instance;
            }

            return property;
        }
    }

    private sealed class EntityReferenceConverter : JsonConverter
    {
        public static readonly EntityReferenceConverter Instance = new();

        public override bool CanConvert(Type objectType) => ConfigurationPersistableObjectVisitorContext.IsReference(objectType);

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            // A null Id writes {"Id":null}; otherwise the Guid goes under Id.Value.
            var id = ((IEntityReference)value!).Id;

            new JObject { ["Id"] = id is null ? JValue.CreateNull() : new JObject { ["Value"] = id.Value } }.WriteTo(writer);
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            // An existing reference value is filled in place; otherwise the reference type is
            // created through its parameterless constructor. SelectToken gives null when Id is
            // null or absent, which leaves Id null.
            var reference = existingValue as IEntityReference ?? (IEntityReference)Activator.CreateInstance(objectType)!;
            reference.Id = JToken.Load(reader).SelectToken("Id.Value")?.ToObject<Guid?>();

            return reference;
        }
    }

    private sealed class EntityCollectionConverter : JsonConverter
    {
        public static readonly EntityCollectionConverter Instance = new();

        public override bool CanConvert(Type objectType) => TypeHelper.IsEntityCollection(objectType);

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            writer.WriteStartArray();

            // Items are written in collection order, each in the reference shape, and an empty
            // collection gives [].
            foreach (var reference in ((IEntityCollection)value!).EntityReferenceCollection)
            {
                EntityReferenceConverter.Instance.WriteJson(writer, reference, serializer);
            }

            writer.WriteEndArray();
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            var collection = existingValue as IEntityCollection ?? (IEntityCollection)Activator.CreateInstance(objectType)!;
            // Clearing first stops a reused collection from keeping entries from before the read.
            // Each item becomes a plain EntityReference whose Id is the Guid at Id.Value, or null
            // when that path is absent. JArray.Load throws when the value is not an array, JSON
            // null included.
            collection.EntityReferenceCollection.Clear();

            foreach (var item in JArray.Load(reader))
            {
                collection.EntityReferenceCollection.Add(new EntityReference { Id = item.SelectToken("Id.Value")?.ToObject<Guid?>() });
            }

            return collection;
        }
    }
}
