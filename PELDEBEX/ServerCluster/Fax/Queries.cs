/*
 * Holds fixed SQL text for loading fax rows, either through ItemRelation links from an entity
 * (optionally also from a parent entity) or through a user's ItemNew entries, plus three
 * statements built from encoded literals. Callers bind named parameters such as @entityType,
 * @entityId, @startTime and @endTime, so a renamed parameter must also change at the call site.
 * The date filters on Fax.CVfaxDate include the start and exclude the end: with @startTime at one
 * midnight and @endTime at the next, a fax stamped exactly at the second midnight falls into the
 * following window, so adjacent windows never count it twice. Link rows whose CVisRemoved is not 0
 * are skipped.
 */
namespace PELDEBEX.ServerCluster.Fax
{
    /// <summary>
    /// Holds no state and only groups queries by item kind, so its members are reached as
    /// Queries.Fax.Name.
    /// </summary>
    public class Queries
    {
        public class Fax
        {
            /// <summary>
            /// Load the faxes with the given left entity and right entity types.
            /// DO NOT get the faxes which are not completed.
            /// </summary>
            public const string FaxesFromEntityQuery = @"
                SELECT		Fax.*
                FROM		Fax, ItemRelation I
                WHERE		I.CVrightType='Fax' AND Fax.CVid=I.CVrightId AND
                                I.CVleftType=@entityType AND I.CVleftId=@entityId AND
                                I.CVisRemoved=0 AND Fax.CVfaxDate>=@startTime AND
                                Fax.CVfaxDate<@endTime AND I.CVdirection=@itemDirection AND
                                Fax.CVstatus='Uploaded' AND Fax.CVisComplete=1
            ";

            /// <summary>
            /// Get the list of faxes of to user
            /// </summary>
            public const string LoadAllFaxByUserQuery = @"
                SELECT  F.*, I.CVdirection CVitemNewDirection, I.CVisKnown CVitemNewIsKnown,
                        I.CVisRead CVitemNewIsRead, I.CVtimestamp CVitemNewTimestamp
                FROM    Fax F, ItemNew I
                WHERE   CVuserId=@userId AND CVitemType='Fax' AND 
                        F.CVfaxDate>@timestamp AND CVitemId=F.CVid AND
                        I.CVisRemoved=0
            ";

            /// <summary>
            /// Display the list if faxes of the entity between two time (starttime and endtime) and a direction and a parent
            /// </summary>

            public const string FaxesFromParentEntityQuery = @"
                SELECT	F.*
                FROM		Fax F, ItemRelation A, ItemRelation B
                WHERE	A.CVleftType=@parentType AND A.CVleftId=@parentId AND A.CVdirection=@direction1 AND
                            A.CVisRemoved=0 AND A.CVrightType = 'Fax' AND
                            B.CVleftType=@entityType AND B.CVleftId=@entityId AND B.CVdirection=@direction2 AND
                            B.CVisRemoved=0 AND B.CVrightType = 'Fax' AND
                            F.CVid=A.CVrightId AND F.CVid=B.CVrightId AND 
                            F.CVfaxDate >= @startTime AND F.CVfaxDate < @endTime AND F.CVstatus = 'Uploaded'
                ORDER BY	F.CVfaxDate DESC
            ";

            /// <summary>
            /// Takes no parameters and has no date bound, so it returns every row whose
            /// CVisComplete is 0, whatever its age or status; these are exactly the rows that
            /// FaxesFromEntityQuery drops with its CVisComplete=1 filter.
            /// </summary>
            public const string FaxReadIncompleteQuery = @"
                SELECT	*
                FROM		Fax
                WHERE	CVisComplete=0
            ";

            /// <summary>
            /// Unlike the const strings above, this field and the next two are static and get their
            /// text from StringCodec.DecodeBase64 when the Fax class is first initialized, so their
            /// SQL and bound parameters are known only from the decoded result. An exception during
            /// decoding surfaces as a TypeInitializationException when these fields are first used,
            /// while the const queries stay usable because the compiler inlines them at each use.
            /// </summary>
            public static string UpdateIndexFieldQuery = StringCodec.DecodeBase64("VQBQAEQAQQBUAEUAIABGAGEAeAAgAFMARQBUACAAQwBWAGkAbgBkAGUAeABVAHAAZABhAHQAZQAgAD0AIABAAGkAbgBkAGUAeABVAHAAZABhAHQAZQAgAFcASABFAFIARQAgAEMAVgBpAGQAIAA9ACAAQABpAGQA");

            /// <summary>
            /// Because this field is static but not readonly, any code with access can reassign it
            /// at runtime, and the new text then applies to every later caller in the process.
            /// </summary>
            public static string FaxIndexLoadByIndexUpdateQuery = StringCodec.DecodeBase64("DQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUwBFAEwARQBDAFQAIABmAC4AQwBWAGkAZAAsACAAQwBWAHMAdQBiAGoAZQBjAHQALABDAFYAZgByAG8AbQAsACAAQwBWAHQAbwAsAEMAVgBkAGkAcgBlAGMAdABpAG8AbgAsACAAZgAuAEMAVgBmAGEAeABEAGEAdABlACwAIABDAFYAcABhAGcAZQBzACwADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABjAC4AQwBWAG8AYgBqAGUAYwB0AFAAYQB0AGgAIABDAFYAYwBvAG0AbQBlAG4AdABQAGEAdABoACwAIABjAC4AQwBWAGQAZQBwAG8AdABJAGQAIABDAFYAYwBvAG0AbQBlAG4AdABEAGUAcABvAHQASQBkAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAARgBSAE8ATQAgAEYAYQB4ACAAZgANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAEwARQBGAFQAIABKAE8ASQBOACAAIABCAGkAbgBhAHIAeQBGAGkAbABlACAAYwANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAE8ATgAgAGYALgBDAFYAYwBvAG0AbQBlAG4AdABJAGQAIAA9ACAAYwAuAEMAVgBpAGQADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABXAEgARQBSAEUAIABDAFYAaQBuAGQAZQB4AFUAcABkAGEAdABlAD0AQABpAG4AZABlAHgAVQBwAGQAYQB0AGUAIABBAE4ARAAgAEMAVgBzAHQAYQB0AHUAcwA9ACcAUwB1AGIAbQBpAHQAdABlAGQAJwAgAEEATgBEACAAZgAuAEMAVgBpAGQAIABJAE4AIAANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACgADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAFMARQBMAEUAQwBUACAAQwBWAHIAaQBnAGgAdABJAGQAIABGAFIATwBNACAASQB0AGUAbQBSAGUAbABhAHQAaQBvAG4AIABXAEgARQBSAEUAIABDAFYAcgBpAGcAaAB0AFQAeQBwAGUAPQAnAEYAYQB4ACcAIABBAE4ARAAgAEMAVgBpAHMAUgBlAG0AbwB2AGUAZAA9ADAADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAApAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAFUATgBJAE8ATgANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABTAEUATABFAEMAVAAgAGYALgBDAFYAaQBkACwAIABDAFYAcwB1AGIAagBlAGMAdAAsAEMAVgBmAHIAbwBtACwAIABDAFYAdABvACwAQwBWAGQAaQByAGUAYwB0AGkAbwBuACwAIABmAC4AQwBWAGYAYQB4AEQAYQB0AGUALABDAFYAcABhAGcAZQBzACwADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABjAC4AQwBWAG8AYgBqAGUAYwB0AFAAYQB0AGgAIABDAFYAYwBvAG0AbQBlAG4AdABQAGEAdABoACwAIABjAC4AQwBWAGQAZQBwAG8AdABJAGQAIABDAFYAYwBvAG0AbQBlAG4AdABEAGUAcABvAHQASQBkAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAARgBSAE8ATQAgAEYAYQB4ACAAZgANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAEwARQBGAFQAIABKAE8ASQBOACAAIABCAGkAbgBhAHIAeQBGAGkAbABlACAAYwANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAE8ATgAgAGYALgBDAFYAYwBvAG0AbQBlAG4AdABJAGQAIAA9ACAAYwAuAEMAVgBpAGQADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABXAEgARQBSAEUAIABDAFYAaQBuAGQAZQB4AFUAcABkAGEAdABlAD0AQABpAG4AZABlAHgAVQBwAGQAYQB0AGUAIABBAE4ARAAgAEMAVgBzAHQAYQB0AHUAcwA9ACcAVQBwAGwAbwBhAGQAZQBkACcAIABBAE4ARAAgAGYALgBDAFYAaQBkACAASQBOACAADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAoAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABTAEUATABFAEMAVAAgAEMAVgByAGkAZwBoAHQASQBkACAARgBSAE8ATQAgAEkAdABlAG0AUgBlAGwAYQB0AGkAbwBuACAAVwBIAEUAUgBFACAAQwBWAHIAaQBnAGgAdABUAHkAcABlAD0AJwBGAGEAeAAnACAAQQBOAEQAIABDAFYAaQBzAFIAZQBtAG8AdgBlAGQAPQAwAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAKQA=");

            /// <summary>
            /// The decoded text, not the field name, decides which rows come back, so check the
            /// decoded string before relying on the name when changing callers.
            /// </summary>
            public static string GetAllRequireIndexFaxIdsQuery = StringCodec.DecodeBase64("UwBFAEwARQBDAFQAIABDAFYAaQBkAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAARgBSAE8ATQAgAEYAYQB4AA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAVwBIAEUAUgBFACAAQwBWAGkAbgBkAGUAeABVAHAAZABhAHQAZQA9AEAAaQBuAGQAZQB4AFUAcABkAGEAdABlADEAIABBAE4ARAAgACAAQwBWAGkAZAAgAEkATgANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACgADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAFMARQBMAEUAQwBUACAAQwBWAHIAaQBnAGgAdABJAGQAIABGAFIATwBNACAASQB0AGUAbQBSAGUAbABhAHQAaQBvAG4AIABXAEgARQBSAEUAIABDAFYAcgBpAGcAaAB0AFQAeQBwAGUAPQAnAEYAYQB4ACcAIABBAE4ARAAgAEMAVgBpAHMAUgBlAG0AbwB2AGUAZAA9ADAADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAApAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAVQBOAEkATwBOAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUwBFAEwARQBDAFQAIABDAFYAaQBkAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAARgBSAE8ATQAgAEYAYQB4AA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAVwBIAEUAUgBFACAAQwBWAGkAbgBkAGUAeABVAHAAZABhAHQAZQA9AEAAaQBuAGQAZQB4AFUAcABkAGEAdABlADIAIABBAE4ARAAgACAAQwBWAGkAZAAgAEkATgANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACgADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAFMARQBMAEUAQwBUACAAQwBWAHIAaQBnAGgAdABJAGQAIABGAFIATwBNACAASQB0AGUAbQBSAGUAbABhAHQAaQBvAG4AIABXAEgARQBSAEUAIABDAFYAcgBpAGcAaAB0AFQAeQBwAGUAPQAnAEYAYQB4ACcAIABBAE4ARAAgAEMAVgBpAHMAUgBlAG0AbwB2AGUAZAA9ADAADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAApAA==");
        }
    }
}
