/*
 * Holds the SQL text used to read phone records, either through ItemRelation links to an entity or
 * through a user's ItemNew rows. The strings are only built here; callers supply the @-prefixed
 * parameters and run them. The time-window queries keep rows with @startTime <= CVstartTime <
 * @endTime and return the newest first. The last three strings are not literal SQL and are filled
 * in when the Phone class is first initialized.
 */
namespace PELDEBEX.ServerCluster.Phone
{
    /// <summary>
    /// Only groups query text; it has no state of its own.
    /// </summary>
    public class Queries
    {
        /// <summary>
        /// Every member is a static string, so the text is shared and needs no instance.
        /// </summary>
        public class Phone
        {
            public const string PhonesFromEntityQuery =
                "\r\n" +
                "                SELECT\tPhone.*\r\n" +
                "                FROM\t\tPhone, ItemRelation\r\n" +
                "                WHERE\tItemRelation.CVrightType='Phone' AND Phone.CVid=ItemRelation.CVrightId AND\r\n" +
                "                            ItemRelation.CVleftType=@entityType AND  ItemRelation.CVleftId=@entityId AND \r\n" +
                "                            ItemRelation.CVisRemoved=0 AND  Phone.CVstartTime >= @startTime AND \r\n" +
                "                            Phone.CVstartTime < @endTime  AND ItemRelation.CVdirection = @itemDirection\r\n" +
                "                ORDER BY Phone.CVstartTime DESC\r\n" +
                "            ";

            /// <summary>
            /// Needs two separate non-removed relation rows, A from the parent and B from the
            /// entity, each with its own direction, that point at the same Phone id. A phone linked
            /// to only one of the two is not returned. The time window and ordering work as in
            /// PhonesFromEntityQuery.
            /// </summary>
            public const string PhonesFromEntityParentQuery =
                "\r\n" +
                "                SELECT\tC.*\r\n" +
                "                FROM\t\tPhone C, ItemRelation A, ItemRelation B\r\n" +
                "                WHERE\tA.CVleftType=@parentType AND A.CVleftId=@parentId AND A.CVdirection=@direction1 AND\r\n" +
                "                            A.CVisRemoved=0 AND A.CVrightType = 'Phone' AND\r\n" +
                "                            B.CVleftType=@entityType AND B.CVleftId=@entityId AND B.CVdirection=@direction2 AND \r\n" +
                "                            B.CVisRemoved=0 AND B.CVrightType = 'Phone' AND\r\n" +
                "                            C.CVid=A.CVrightId AND C.CVid=B.CVrightId AND \r\n" +
                "                            C.CVstartTime >= @startTime AND C.CVstartTime < @endTime\r\n" +
                "                ORDER BY\tC.CVstartTime DESC\r\n" +
                "            ";

            /// <summary>
            /// Matches the number as a substring of either the caller or the dialed number. For
            /// example, 555 matches 15551234. The wildcards are joined inside SQL, so the value
            /// itself stays a bound parameter. The ItemNew columns are renamed with a CVitemNew
            /// prefix so they don't clash with the Phone columns selected by P.*. No time window or
            /// ordering is applied.
            /// </summary>
            public const string ReadAllUnknownByPhoneNumberQuery = @"
                SELECT  P.*, I.CVdirection CVitemNewDirection, I.CVisKnown CVitemNewIsKnown,
                        I.CVisRead CVitemNewIsRead, I.CVtimestamp CVitemNewTimestamp
                FROM    Phone P, ItemNew I
                WHERE   CVuserId=@userId AND CVitemType='Phone' AND CVitemId=P.CVid
                        AND (P.CVcallerNumber like '%' + @phoneNumber + '%' OR P.CVdialNumber like '%' + @phoneNumber + '%')
            ";

            /// <summary>
            /// Lists the phones reached through this user's ItemNew rows that have the given
            /// direction and CVisKnown = 1, limited to the same half-open window and with the
            /// newest first.
            /// </summary>
            public const string PhonesFromUserQuery = @"
                SELECT  E.*
                FROM    Phone E, ItemNew A
                WHERE   A.CVuserId=@userId AND A.CVdirection=@direction AND A.CVitemType='Phone' AND
                        A.CVisKnown=1 AND
                        E.CVid=A.CVitemId AND 
                        E.CVstartTime >= @startTime AND E.CVstartTime < @endTime
                ORDER BY E.CVstartTime DESC
            ";

            public const string LoadAllPhoneByUserQuery = @"
                SELECT  P.*, I.CVdirection CVitemNewDirection, I.CVisKnown CVitemNewIsKnown,
                        I.CVisRead CVitemNewIsRead, I.CVtimestamp CVitemNewTimestamp
                FROM    Phone P, ItemNew I
                WHERE   CVuserId=@userId AND CVitemType='Phone' AND 
                        P.CVstartTime>@timestamp AND I.CVitemId=P.CVid AND I.CVisRemoved=0
            ";

            /// <summary>
            /// Unlike the constants above, this and the next two strings are static fields. Their
            /// values come from a call to StringDecoder.DecodeBase64Unicode when the type is
            /// initialized, so they can't be used where a compile-time constant is required.
            /// </summary>
            public static string UpdateIndexFieldQuery = StringDecoder.DecodeBase64Unicode("VQBQAEQAQQBUAEUAIABQAGgAbwBuAGUAIABTAEUAVAAgAEMAVgBpAG4AZABlAHgAVQBwAGQAYQB0AGUAIAA9ACAAQABpAG4AZABlAHgAVQBwAGQAYQB0AGUAIABXAEgARQBSAEUAIABDAFYAaQBkACAAPQAgAEAAaQBkAA==");
            public static string PhoneIndexItemLoadByIndexUpdateQuery = StringDecoder.DecodeBase64Unicode("DQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUwBFAEwARQBDAFQAIABUAE8AUAAgADEAMAAwACAAYwBpAC4AQwBWAGkAZAAsACAAQwBWAGQAaQByAGUAYwB0AGkAbwBuACwAQwBWAHMAdABhAHIAdABUAGkAbQBlACwAIABDAFYAZQBuAGQAVABpAG0AZQAsAEMAVgBkAHUAcgBhAHQAaQBvAG4ALABDAFYAbABpAG4AZQBOAGEAbQBlACwADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABDAFYAZABpAGEAbABOAGEAbQBlACwAQwBWAGQAaQBhAGwATgB1AG0AYgBlAHIALABDAFYAYwBhAGwAbABlAHIATgBhAG0AZQAsAEMAVgBjAGEAbABsAGUAcgBOAHUAbQBiAGUAcgAsAEMAVgBjAGEAbABsAGUAcgBBAHIAZQBhAEMAbwBkAGUALABDAFYAYwBhAGwAbABlAHIATABvAGMAYQBsAE4AdQBtAGIAZQByACwADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABDAFYAYwBvAG4AbgBlAGMAdABlAGQATgB1AG0AYgBlAHIALABDAFYAYwBvAG4AbgBlAGMAdABlAGQAQQByAGUAYQBDAG8AZABlACwAQwBWAGMAbwBuAG4AZQBjAHQAZQBkAEwAbwBjAGEAbABOAHUAbQBiAGUAcgAsAEMAVgBDAGEAbABsAFMAdABhAHQAZQAsAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAYwAuAEMAVgBvAGIAagBlAGMAdABQAGEAdABoACAAQwBWAGMAbwBtAG0AZQBuAHQAUABhAHQAaAAsACAAYwAuAEMAVgBkAGUAcABvAHQASQBkACAAQwBWAGMAbwBtAG0AZQBuAHQARABlAHAAbwB0AEkAZAANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAEYAUgBPAE0AIABQAGgAbwBuAGUAIABjAGkADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABMAEUARgBUACAASgBPAEkATgAgAEIAaQBuAGEAcgB5AEYAaQBsAGUAIABjAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAATwBOACAAYwBpAC4AQwBWAGMAbwBtAG0AZQBuAHQASQBkACAAPQAgAGMALgBDAFYAaQBkAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAVwBIAEUAUgBFACAAQwBWAGkAbgBkAGUAeABVAHAAZABhAHQAZQA9AEAAaQBuAGQAZQB4AFUAcABkAGEAdABlACAAQQBOAEQAIABjAGkALgBDAFYAaQBkACAASQBOACAADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAoAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABTAEUATABFAEMAVAAgAEMAVgByAGkAZwBoAHQASQBkACAARgBSAE8ATQAgAEkAdABlAG0AUgBlAGwAYQB0AGkAbwBuACAAVwBIAEUAUgBFACAAQwBWAHIAaQBnAGgAdABUAHkAcABlAD0AJwBQAGgAbwBuAGUAJwAgAEEATgBEACAAQwBWAGkAcwBSAGUAbQBvAHYAZQBkAD0AMAANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACkA");
            public static string GetAllRequireIndexPhoneIdsQuery = StringDecoder.DecodeBase64Unicode("UwBFAEwARQBDAFQAIABDAFYAaQBkAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAARgBSAE8ATQAgAFAAaABvAG4AZQANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAFcASABFAFIARQAgAEMAVgBpAG4AZABlAHgAVQBwAGQAYQB0AGUAPQBAAGkAbgBkAGUAeABVAHAAZABhAHQAZQAxACAAQQBOAEQAIABDAFYAaQBkACAASQBOAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAKAANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUwBFAEwARQBDAFQAIABDAFYAcgBpAGcAaAB0AEkAZAAgAEYAUgBPAE0AIABJAHQAZQBtAFIAZQBsAGEAdABpAG8AbgAgAFcASABFAFIARQAgAEMAVgByAGkAZwBoAHQAVAB5AHAAZQA9ACcAUABoAG8AbgBlACcAIABBAE4ARAAgAEMAVgBpAHMAUgBlAG0AbwB2AGUAZAA9ADAADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAApAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAVQBOAEkATwBOAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUwBFAEwARQBDAFQAIABDAFYAaQBkAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAARgBSAE8ATQAgAFAAaABvAG4AZQANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAFcASABFAFIARQAgAEMAVgBpAG4AZABlAHgAVQBwAGQAYQB0AGUAPQBAAGkAbgBkAGUAeABVAHAAZABhAHQAZQAyACAAQQBOAEQAIABDAFYAaQBkACAASQBOAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAKAANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUwBFAEwARQBDAFQAIABDAFYAcgBpAGcAaAB0AEkAZAAgAEYAUgBPAE0AIABJAHQAZQBtAFIAZQBsAGEAdABpAG8AbgAgAFcASABFAFIARQAgAEMAVgByAGkAZwBoAHQAVAB5AHAAZQA9ACcAUABoAG8AbgBlACcAIABBAE4ARAAgAEMAVgBpAHMAUgBlAG0AbwB2AGUAZAA9ADAADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAApAA==");
        }
    }
}
