/*
 * Holds an identifier with an optional type name and an optional list of corrected ids. The
 * constructor normalizes the input once: the id is trimmed of whitespace, an empty type becomes
 * null, and a copy with leading zeros stripped is cached for GetTrimmed. ToString writes TYPE=Id
 * and Parse splits on '=' to read it back, so the type comes back upper-cased. Equals, GetHashCode
 * and both operators use one shared static comparer, so they agree with each other.
 */
using RennoTra.Caches;
using System.Linq;

namespace System;

public struct TypedId
{
    private readonly string _trimmed;

    private readonly string[] _correctedIds;

    private static readonly RennoTra.Caches.TypedIdComparer _typedIdComparer = new RennoTra.Caches.TypedIdComparer();

    public TypedId(object id)
        : this(id, null)
    {
    }

    public TypedId(object id, string type)
        : this(id, type, null)
    {
    }

    public TypedId(object id, string type, string[] correctedIds)
    {
        Id = ((id != null) ? id.ToString().Trim() : null);
        Type = ((type == "") ? null : type);
        // A single corrected id that EqualsInvariant matches to Id is dropped, so IsCorrected and
        // GetCorrectedIdsFilter treat this id as uncorrected.
        _correctedIds = ((correctedIds != null && correctedIds.Length == 1 && StringExtensions.EqualsInvariant(correctedIds[0], Id)) ? null : correctedIds);
        _trimmed = TrimId(Id);
    }

    public static TypedId Empty => new TypedId(null);

    public string Id { get; set; }

    public string Type { get; set; }

    public static TypedId FintoolId(long id)
    {
        return new TypedId(id.ToString(), "fintoolid");
    }

    public static TypedId FintoolId(long? id)
    {
        if (id.HasValue)
        {
            return FintoolId(id.Value);
        }
        return new TypedId(id, "fintoolid");
    }

    public static TypedId FininstId(long id)
    {
        return new TypedId(id.ToString(), "fininstid");
    }

    public static TypedId FininstId(long? id)
    {
        if (id.HasValue)
        {
            return FininstId(id.Value);
        }
        return new TypedId(id, "fininstid");
    }

    public override string ToString()
    {
        if (!StringExtensions.Is(Id))
        {
            return null;
        }
        if (StringExtensions.IsNone(Type))
        {
            return Id;
        }
        return Type.ToUpper() + "=" + Id;
    }

    public static TypedId Parse(string text)
    {
        // Null text throws here. Only text with exactly one '=' is split: "fintoolid=42" gives
        // type fintoolid and id 42, while "a=b=c" or "42" keep the whole text as the id.
        string[] array = text.Split(new char[1] { '=' });
        if (array.Length != 2)
        {
            return new TypedId(text);
        }
        return new TypedId(array[1], array[0]);
    }

    public string[] GetCorrectedIds()
    {
        // The id's own Id always comes first, followed by any corrected ids.
        return (from x in new string[1] { Id }.Concat(_correctedIds ?? Array.Empty<string>())
                select x).ToArray();
    }

    public string GetCorrectedIdsFilter()
    {
        // Returns null when there are no corrected ids. Otherwise each one is single-quoted, so a
        // and b give 'a','b'.
        return _correctedIds?.Select((string v) => "'" + v + "'").Join(",");
    }

    public TypedId[] GetCorrectedTypedIds()
    {
        return (from x in new TypedId[1] { this }.Concat(_correctedIds?.ToTypedIds(Type) ?? Array.Empty<TypedId>())
                select x).ToArray();
    }

    public bool IsCorrected()
    {
        return _correctedIds.HasAny() && (_correctedIds.Length != 1 || !_correctedIds[0].EqualsInvariant(Id));
    }

    public TypedId? GetTrimmed()
    {
        if (_trimmed != null)
        {
            // The trimmed copy keeps Type but does not carry the corrected ids.
            return new TypedId(_trimmed, Type);
        }
        return null;
    }

    public static bool operator ==(TypedId x, TypedId y)
    {
        return _typedIdComparer.Equals(x, y);
    }

    public static bool operator !=(TypedId x, TypedId y)
    {
        return !_typedIdComparer.Equals(x, y);
    }

    public override bool Equals(object obj)
    {
        // Null or an object that is not a TypedId is never equal.
        return obj is TypedId other && _typedIdComparer.Equals(this, other);
    }

    public override int GetHashCode()
    {
        return _typedIdComparer.GetHashCode(this);
    }

    private static string TrimId(string id)
    {
        // A null id or one not starting with '0' yields null, "007" yields "7", and "000" yields
        // an empty string.
        if (!(id?.StartsWith("0") ?? false))
        {
            return null;
        }
        return id.TrimStart('0');
    }
}
