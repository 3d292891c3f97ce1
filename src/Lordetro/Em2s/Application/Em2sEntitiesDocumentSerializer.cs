/*
 * Adapts an entity JSON serializer to Marten's ISerializer, so that Marten documents are written
 * and read as Em2s entities. Writes go through one shared Em2sEntitiesJsonSerializer instance.
 * Reads copy the whole stream into a string and remove every U+0001 character before
 * deserializing. The generic reads always deserialize as EntityBase and cast the result to T,
 * while the Type-based reads pass the requested type on. DbDataReader overloads only fetch the
 * column stream and delegate to the Stream overloads.
 */
using Marten;
using FendaVia.Em2s;
using FendaVia.Em2s.Geography;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Configuration.Common;
using Casing = Weasel.Core.Casing;
using System.Buffers;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

/// <summary>
/// ISerializer used in Marten.
/// </summary>
[ExcludeFromCodeCoverage]
public class Em2sEntitiesDocumentSerializer(IModelMetadata modelMetadata, ITextGeometryServices textGeometryServices) : ISerializer
{
    /// <summary>
    /// One serializer instance is built from the injected metadata and geometry services and reused
    /// by every read and write of this adapter.
    /// </summary>
    private readonly Em2sEntitiesJsonSerializer serializer = new (modelMetadata, textGeometryServices, false);

    /// <inheritdoc/>
    public Weasel.Core.EnumStorage EnumStorage { get; }

    /// <inheritdoc/>
    public Casing Casing { get; }

    /// <inheritdoc/>
    public ValueCasting ValueCasting { get; }

    /// <inheritdoc/>
    public string ToJsonWithTypes(object document)
    {
        // Every call throws, so WriteToJsonWithTypes below throws as well.
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public string ToJson(object document)
    {
        // WriteTo and WriteToParameter both build their output through this method.
        return serializer.WriteJson(document);
    }

    /// <inheritdoc/>
    public T FromJson<T>(Stream stream)
    {
        using StreamReader streamReader = new (stream);
        // The StreamReader is disposed at the end of the method, and by default that also disposes
        // the stream passed in.
        string result = streamReader.ReadToEnd().Replace("\u0001", string.Empty);
        // The requested T is not used for deserialization: the text is always read as EntityBase
        // and cast through object, so a T that the entity is not assignable to raises
        // InvalidCastException.
        return (T)(object)serializer.ReadJson<EntityBase>(result);
    }

    /// <inheritdoc/>
    public T FromJson<T>(DbDataReader reader, int index)
    {
        // The stream for column index is handed to the Stream overload, which disposes it.
        Stream stream = reader.GetStream(index);
        return FromJson<T>(stream);
    }

    /// <inheritdoc/>
    public async ValueTask<T> FromJsonAsync<T>(Stream stream, CancellationToken cancellationToken = default)
    {
        using StreamReader streamReader = new (stream);
        // Same as the synchronous read, but the cancellation token only reaches the asynchronous
        // read of the stream text.
        string result = (await streamReader.ReadToEndAsync(cancellationToken)).Replace("\u0001", string.Empty);
        return (T)(object)serializer.ReadJson<EntityBase>(result);
    }

    /// <inheritdoc/>
    public async ValueTask<T> FromJsonAsync<T>(DbDataReader reader, int index, CancellationToken cancellationToken = default)
    {
        Stream stream = reader.GetStream(index);

        // Goes through the generic stream overload with IEntityBase, which still deserializes as
        // EntityBase, and then casts the result again to T.
        return (T)(object)await FromJsonAsync<IEntityBase>(stream, cancellationToken);
    }

    /// <inheritdoc/>
    public object FromJson(Type type, Stream stream)
    {
        using StreamReader streamReader = new (stream);
        string result = streamReader.ReadToEnd().Replace("\u0001", string.Empty);
        // Unlike the generic overloads, the caller's type is passed to ReadJson here.
        return serializer.ReadJson(type, result);
    }

    /// <inheritdoc/>
    public object FromJson(Type type, DbDataReader reader, int index)
    {
        Stream stream = reader.GetStream(index);
        // Disposal of the column stream is left to the Stream overload.
        return FromJson(type, stream);
    }

    /// <inheritdoc/>
    public async ValueTask<object> FromJsonAsync(Type type, Stream stream, CancellationToken cancellationToken = default)
    {
        using StreamReader streamReader = new (stream);
        string result = (await streamReader.ReadToEndAsync(cancellationToken)).Replace("\u0001", string.Empty);
        return serializer.ReadJson(type, result);
    }

    /// <inheritdoc/>
    public ValueTask<object> FromJsonAsync(Type type, DbDataReader reader, int index, CancellationToken cancellationToken = default)
    {
        Stream stream = reader.GetStream(index);
        // The ValueTask is returned without awaiting, and the called overload owns and disposes
        // the stream.
        return FromJsonAsync(type, stream, cancellationToken);
    }

    /// <inheritdoc/>
    public string ToCleanJson(object document)
    {
        // This uses System.Text.Json with default options and bypasses the entity serializer and
        // its metadata, so its output can differ from ToJson for the same document.
        return System.Text.Json.JsonSerializer.Serialize(document);
    }

    /// <inheritdoc/>
    public void WriteTo(IBufferWriter<byte> writer, object document) => writer.Write(System.Text.Encoding.UTF8.GetBytes(ToJson(document)));

    /// <inheritdoc/>
    public void WriteToCleanJson(IBufferWriter<byte> writer, object document) => writer.Write(System.Text.Encoding.UTF8.GetBytes(ToCleanJson(document)));

    /// <inheritdoc/>
    public void WriteToJsonWithTypes(IBufferWriter<byte> writer, object document) => writer.Write(System.Text.Encoding.UTF8.GetBytes(ToJsonWithTypes(document)));

    /// <inheritdoc/>
    public void WriteToParameter(Npgsql.NpgsqlParameter parameter, object value) => (parameter.NpgsqlDbType, parameter.Value) = (NpgsqlTypes.NpgsqlDbType.Jsonb, value is null ? DBNull.Value : ToJson(value));
}
