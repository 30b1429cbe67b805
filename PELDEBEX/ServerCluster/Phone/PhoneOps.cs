/*
 * Reads and writes phone records through the EntityDao helpers and an Access connection. Each
 * method builds a Parameters set and hands it, with SQL text, to LoadAll or ExecuteCommand.
 * Parameter names are always Base64 strings decoded at call time by StringDecoder; the ReadAll
 * overloads decode their SQL the same way, while the indexing methods take theirs from
 * Queries.Phone. Most enum values are bound as their member names. The parent-aware ReadAll
 * overload routes to the simpler overloads by entity type. Insert writes a phone before its
 * relations and its new-item record, and the indexing methods write or query a DBIndexUpdateMethod
 * state.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Phone
{
    public class PhoneOps
    {
        /// <summary>
        /// Loads phones linked to one entity within a time window. Five named parameters are bound:
        /// the entity's type as its enum name, its Id, the start and end times, and the direction
        /// as its enum name. The decoded query text and these parameters go to
        /// EntityDao&lt;Phone&gt;.LoadAll, and its list is returned unchanged.
        /// </summary>
        public static IList<Phone> ReadAll(Access access, EntityBase entity, ItemDirection direction, DateTime startTime, DateTime endTime)
        {
            Parameters parameters = new Parameters();

            // The type is bound as the enum member name rather than its number, so renaming an
            // EntityType member changes the value sent to the query.
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABlAG4AdABpAHQAeQBUAHkAcABlAA=="), entity.EntityType.ToString());
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABlAG4AdABpAHQAeQBJAGQA"), entity.Id);
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABzAHQAYQByAHQAVABpAG0AZQA="), startTime);
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABlAG4AZABUAGkAbQBlAA=="), endTime);
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABpAHQAZQBtAEQAaQByAGUAYwB0AGkAbwBuAA=="), direction.ToString());

            // The SQL text stays encoded and is decoded on every call. Any edit must be re-encoded
            // as Base64 of UTF-16 little-endian text, or decoding fails with a FormatException or
            // yields garbled text.
            return EntityDao<Phone>.LoadAll(access,
                StringDecoder.DecodeBase64Unicode("DQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUwBFAEwARQBDAFQACQBQAGgAbwBuAGUALgAqAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAEYAUgBPAE0ACQAJAFAAaABvAG4AZQAsACAASQB0AGUAbQBSAGUAbABhAHQAaQBvAG4ADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAVwBIAEUAUgBFAAkASQB0AGUAbQBSAGUAbABhAHQAaQBvAG4ALgBDAFYAcgBpAGcAaAB0AFQAeQBwAGUAPQAnAFAAaABvAG4AZQAnACAAQQBOAEQAIABQAGgAbwBuAGUALgBDAFYAaQBkAD0ASQB0AGUAbQBSAGUAbABhAHQAaQBvAG4ALgBDAFYAcgBpAGcAaAB0AEkAZAAgAEEATgBEAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAEkAdABlAG0AUgBlAGwAYQB0AGkAbwBuAC4AQwBWAGwAZQBmAHQAVAB5AHAAZQA9AEAAZQBuAHQAaQB0AHkAVAB5AHAAZQAgAEEATgBEACAAIABJAHQAZQBtAFIAZQBsAGEAdABpAG8AbgAuAEMAVgBsAGUAZgB0AEkAZAA9AEAAZQBuAHQAaQB0AHkASQBkACAAQQBOAEQAIAANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABJAHQAZQBtAFIAZQBsAGEAdABpAG8AbgAuAEMAVgBpAHMAUgBlAG0AbwB2AGUAZAA9ADAAIABBAE4ARAAgACAAUABoAG8AbgBlAC4AQwBWAHMAdABhAHIAdABUAGkAbQBlACAAPgA9ACAAQABzAHQAYQByAHQAVABpAG0AZQAgAEEATgBEACAADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUABoAG8AbgBlAC4AQwBWAHMAdABhAHIAdABUAGkAbQBlACAAPAAgAEAAZQBuAGQAVABpAG0AZQAgACAAQQBOAEQAIABJAHQAZQBtAFIAZQBsAGEAdABpAG8AbgAuAEMAVgBkAGkAcgBlAGMAdABpAG8AbgAgAD0AIABAAGkAdABlAG0ARABpAHIAZQBjAHQAaQBvAG4ADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAATwBSAEQARQBSACAAQgBZACAAUABoAG8AbgBlAC4AQwBWAHMAdABhAHIAdABUAGkAbQBlACAARABFAFMAQwANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAA"),
                parameters, 120);
        }

        /// <summary>
        /// Uses the same pattern keyed by a user id instead of an entity, with four parameters and
        /// direction again bound by name. It is called directly, or from the parent-aware overload
        /// when a user entity is its own parent.
        /// </summary>
        public static IList<Phone> ReadAll(Access access, Guid userId, ItemDirection direction, DateTime startTime, DateTime endTime)
        {
            Parameters parameters = new Parameters();
            parameters.Add(StringDecoder.DecodeBase64Unicode("QAB1AHMAZQByAEkAZAA="), userId);
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABkAGkAcgBlAGMAdABpAG8AbgA="), direction.ToString());
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABzAHQAYQByAHQAVABpAG0AZQA="), startTime);
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABlAG4AZABUAGkAbQBlAA=="), endTime);

            return EntityDao<Phone>.LoadAll(access,
                StringDecoder.DecodeBase64Unicode("DQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUwBFAEwARQBDAFQAIAAgAEUALgAqAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAEYAUgBPAE0AIAAgACAAIABQAGgAbwBuAGUAIABFACwAIABJAHQAZQBtAE4AZQB3ACAAQQANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABXAEgARQBSAEUAIAAgACAAQQAuAEMAVgB1AHMAZQByAEkAZAA9AEAAdQBzAGUAcgBJAGQAIABBAE4ARAAgAEEALgBDAFYAZABpAHIAZQBjAHQAaQBvAG4APQBAAGQAaQByAGUAYwB0AGkAbwBuACAAQQBOAEQAIABBAC4AQwBWAGkAdABlAG0AVAB5AHAAZQA9ACcAUABoAG8AbgBlACcAIABBAE4ARAANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAQQAuAEMAVgBpAHMASwBuAG8AdwBuAD0AMQAgAEEATgBEAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABFAC4AQwBWAGkAZAA9AEEALgBDAFYAaQB0AGUAbQBJAGQAIABBAE4ARAAgAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABFAC4AQwBWAHMAdABhAHIAdABUAGkAbQBlACAAPgA9ACAAQABzAHQAYQByAHQAVABpAG0AZQAgAEEATgBEACAARQAuAEMAVgBzAHQAYQByAHQAVABpAG0AZQAgADwAIABAAGUAbgBkAFQAaQBtAGUADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAATwBSAEQARQBSACAAQgBZACAARQAuAEMAVgBzAHQAYQByAHQAVABpAG0AZQAgAEQARQBTAEMADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgAA=="),
                parameters, 120);
        }

        /// <summary>
        /// Chooses a query by the parent. The PlanOfCare test runs first, so a User entity under a
        /// PlanOfCare parent still takes the joined query. The User check applies only when that
        /// test fails, and any other entity falls through to the entity overload with the parent
        /// ignored, so a null parent is accepted there. entity itself must not be null on any path,
        /// since its EntityType or Id is read on each.
        /// </summary>
        public static IList<Phone> ReadAll(Access access, EntityBase entity, EntityBase parentEntity, ItemDirection direction, DateTime startTime, DateTime endTime)
        {
            if (parentEntity != null && parentEntity.EntityType == EntityType.PlanOfCare)
            {
                Parameters parameters = new Parameters();

                parameters.Add(StringDecoder.DecodeBase64Unicode("QABwAGEAcgBlAG4AdABUAHkAcABlAA=="), parentEntity.EntityType);
                parameters.Add(StringDecoder.DecodeBase64Unicode("QABwAGEAcgBlAG4AdABJAGQA"), parentEntity.Id);
                // The same direction value is bound twice, here and again below, under two
                // separate parameter names, so both always carry the same value.
                parameters.Add(StringDecoder.DecodeBase64Unicode("QABkAGkAcgBlAGMAdABpAG8AbgAxAA=="), direction.ToString());

                parameters.Add(StringDecoder.DecodeBase64Unicode("QABlAG4AdABpAHQAeQBUAHkAcABlAA=="), entity.EntityType.ToString());
                parameters.Add(StringDecoder.DecodeBase64Unicode("QABlAG4AdABpAHQAeQBJAGQA"), entity.Id);
                parameters.Add(StringDecoder.DecodeBase64Unicode("QABkAGkAcgBlAGMAdABpAG8AbgAyAA=="), direction.ToString());
                parameters.Add(StringDecoder.DecodeBase64Unicode("QABzAHQAYQByAHQAVABpAG0AZQA="), startTime);
                parameters.Add(StringDecoder.DecodeBase64Unicode("QABlAG4AZABUAGkAbQBlAA=="), endTime);

                return EntityDao<Phone>.LoadAll(access,
                    StringDecoder.DecodeBase64Unicode("DQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUwBFAEwARQBDAFQACQBDAC4AKgANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABGAFIATwBNAAkACQBQAGgAbwBuAGUAIABDACwAIABJAHQAZQBtAFIAZQBsAGEAdABpAG8AbgAgAEEALAAgAEkAdABlAG0AUgBlAGwAYQB0AGkAbwBuACAAQgANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABXAEgARQBSAEUACQBBAC4AQwBWAGwAZQBmAHQAVAB5AHAAZQA9AEAAcABhAHIAZQBuAHQAVAB5AHAAZQAgAEEATgBEACAAQQAuAEMAVgBsAGUAZgB0AEkAZAA9AEAAcABhAHIAZQBuAHQASQBkACAAQQBOAEQAIABBAC4AQwBWAGQAaQByAGUAYwB0AGkAbwBuAD0AQABkAGkAcgBlAGMAdABpAG8AbgAxACAAQQBOAEQADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAQQAuAEMAVgBpAHMAUgBlAG0AbwB2AGUAZAA9ADAAIABBAE4ARAAgAEEALgBDAFYAcgBpAGcAaAB0AFQAeQBwAGUAIAA9ACAAJwBQAGgAbwBuAGUAJwAgAEEATgBEAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAEIALgBDAFYAbABlAGYAdABUAHkAcABlAD0AQABlAG4AdABpAHQAeQBUAHkAcABlACAAQQBOAEQAIABCAC4AQwBWAGwAZQBmAHQASQBkAD0AQABlAG4AdABpAHQAeQBJAGQAIABBAE4ARAAgAEIALgBDAFYAZABpAHIAZQBjAHQAaQBvAG4APQBAAGQAaQByAGUAYwB0AGkAbwBuADIAIABBAE4ARAAgAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAEIALgBDAFYAaQBzAFIAZQBtAG8AdgBlAGQAPQAwACAAQQBOAEQAIABCAC4AQwBWAHIAaQBnAGgAdABUAHkAcABlACAAPQAgACcAUABoAG8AbgBlACcAIABBAE4ARAANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABDAC4AQwBWAGkAZAA9AEEALgBDAFYAcgBpAGcAaAB0AEkAZAAgAEEATgBEACAAQwAuAEMAVgBpAGQAPQBCAC4AQwBWAHIAaQBnAGgAdABJAGQAIABBAE4ARAAgAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAEMALgBDAFYAcwB0AGEAcgB0AFQAaQBtAGUAIAA+AD0AIABAAHMAdABhAHIAdABUAGkAbQBlACAAQQBOAEQAIABDAC4AQwBWAHMAdABhAHIAdABUAGkAbQBlACAAPAAgAEAAZQBuAGQAVABpAG0AZQANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIABPAFIARABFAFIAIABCAFkACQBDAC4AQwBWAHMAdABhAHIAdABUAGkAbQBlACAARABFAFMAQwANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAA"),
                    parameters, 120);
            }
            /* if the 'from' entity is the user, then there IS no parent entity... they ARE the Parent entity. Call the other version of this method and return its results. */
            else if (entity.EntityType == EntityType.User)
            {
                // With a User entity, data is returned only when Equals reports entity and
                // parentEntity as the same; the call then delegates using entity.Id. Otherwise the
                // method returns a zero-length array, which as an IList is fixed-size, so callers
                // cannot Add to it.
                if (entity.Equals(parentEntity))
                    return ReadAll(access, entity.Id, direction, startTime, endTime);
                else
                    return new Phone[0];
            }
            else
                return ReadAll(access, entity, direction, startTime, endTime);
        }

        /// <summary>
        /// Loads PhoneUser rows for one user, binding a single timestamp alongside the user id. It
        /// goes through the non-generic EntityDao.LoadAll&lt;PhoneUser&gt; because the rows map to
        /// PhoneUser rather than Phone.
        /// </summary>
        public static IList<PhoneUser> ReadAll(Access access, Guid userId, DateTime timestamp)
        {
            Parameters parameters = new Parameters();
            parameters.Add(StringDecoder.DecodeBase64Unicode("QAB1AHMAZQByAEkAZAA="), userId);
            parameters.Add(StringDecoder.DecodeBase64Unicode("QAB0AGkAbQBlAHMAdABhAG0AcAA="), timestamp);

            return EntityDao.LoadAll<PhoneUser>(access,
                StringDecoder.DecodeBase64Unicode("DQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUwBFAEwARQBDAFQAIAAgAFAALgAqACwAIABJAC4AQwBWAGQAaQByAGUAYwB0AGkAbwBuACAAQwBWAGkAdABlAG0ATgBlAHcARABpAHIAZQBjAHQAaQBvAG4ALAAgAEkALgBDAFYAaQBzAEsAbgBvAHcAbgAgAEMAVgBpAHQAZQBtAE4AZQB3AEkAcwBLAG4AbwB3AG4ALAANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAASQAuAEMAVgBpAHMAUgBlAGEAZAAgAEMAVgBpAHQAZQBtAE4AZQB3AEkAcwBSAGUAYQBkACwAIABJAC4AQwBWAHQAaQBtAGUAcwB0AGEAbQBwACAAQwBWAGkAdABlAG0ATgBlAHcAVABpAG0AZQBzAHQAYQBtAHAADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAARgBSAE8ATQAgACAAIAAgAFAAaABvAG4AZQAgAFAALAAgAEkAdABlAG0ATgBlAHcAIABJAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAFcASABFAFIARQAgACAAIABDAFYAdQBzAGUAcgBJAGQAPQBAAHUAcwBlAHIASQBkACAAQQBOAEQAIABDAFYAaQB0AGUAbQBUAHkAcABlAD0AJwBQAGgAbwBuAGUAJwAgAEEATgBEACAADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAFAALgBDAFYAcwB0AGEAcgB0AFQAaQBtAGUAPgBAAHQAaQBtAGUAcwB0AGEAbQBwACAAQQBOAEQAIABJAC4AQwBWAGkAdABlAG0ASQBkAD0AUAAuAEMAVgBpAGQAIABBAE4ARAAgAEkALgBDAFYAaQBzAFIAZQBtAG8AdgBlAGQAPQAwAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAA="), parameters, 120);
        }

        /// <summary>
        /// Performs the same user-scoped PhoneUser load, filtered by a phone number string bound
        /// exactly as given. The method does not trim, normalise or null-check it before binding.
        /// </summary>
        public static IList<PhoneUser> ReadAll(Access access, Guid userId, string phoneNumber)
        {
            Parameters parameters = new Parameters();
            parameters.Add(StringDecoder.DecodeBase64Unicode("QAB1AHMAZQByAEkAZAA="), userId);
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABwAGgAbwBuAGUATgB1AG0AYgBlAHIA"), phoneNumber);

            return EntityDao.LoadAll<PhoneUser>(access,
                StringDecoder.DecodeBase64Unicode("DQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAUwBFAEwARQBDAFQAIAAgAFAALgAqACwAIABJAC4AQwBWAGQAaQByAGUAYwB0AGkAbwBuACAAQwBWAGkAdABlAG0ATgBlAHcARABpAHIAZQBjAHQAaQBvAG4ALAAgAEkALgBDAFYAaQBzAEsAbgBvAHcAbgAgAEMAVgBpAHQAZQBtAE4AZQB3AEkAcwBLAG4AbwB3AG4ALAANAAoAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAASQAuAEMAVgBpAHMAUgBlAGEAZAAgAEMAVgBpAHQAZQBtAE4AZQB3AEkAcwBSAGUAYQBkACwAIABJAC4AQwBWAHQAaQBtAGUAcwB0AGEAbQBwACAAQwBWAGkAdABlAG0ATgBlAHcAVABpAG0AZQBzAHQAYQBtAHAADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAARgBSAE8ATQAgACAAIAAgAFAAaABvAG4AZQAgAFAALAAgAEkAdABlAG0ATgBlAHcAIABJAA0ACgAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAFcASABFAFIARQAgACAAIABDAFYAdQBzAGUAcgBJAGQAPQBAAHUAcwBlAHIASQBkACAAQQBOAEQAIABDAFYAaQB0AGUAbQBUAHkAcABlAD0AJwBQAGgAbwBuAGUAJwAgAEEATgBEACAAQwBWAGkAdABlAG0ASQBkAD0AUAAuAEMAVgBpAGQADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgACAAIAAgAEEATgBEACAAKABQAC4AQwBWAGMAYQBsAGwAZQByAE4AdQBtAGIAZQByACAAbABpAGsAZQAgACcAJQAnACAAKwAgAEAAcABoAG8AbgBlAE4AdQBtAGIAZQByACAAKwAgACcAJQAnACAATwBSACAAUAAuAEMAVgBkAGkAYQBsAE4AdQBtAGIAZQByACAAbABpAGsAZQAgACcAJQAnACAAKwAgAEAAcABoAG8AbgBlAE4AdQBtAGIAZQByACAAKwAgACcAJQAnACkADQAKACAAIAAgACAAIAAgACAAIAAgACAAIAAgAA=="), parameters, 120);
        }

        /// <summary>
        /// Insert phone, itemRelation, and itemNew
        /// </summary>
        /// <param name="access">database connection</param>
        /// <param name="phoneLong">phone and itemRelations to insert</param>
        /// <param name="itemNew">itemNew to insert (assumes phone to be inserted prior)</param>
        /// <returns>phone</returns>
        public static Guid Insert(Access access, PhoneLong phoneLong, ItemNew itemNew)
        {
            //insert phone if not already done so
            if (phoneLong.Phone.Id == Guid.Empty)
                phoneLong.Phone.Id = EntityDao<Phone>.Insert(access, phoneLong.Phone);

            //build itemRelations, if any, and insert
            if (phoneLong.ItemEntities != null && phoneLong.ItemEntities.Count > 0)
            {
                // The relations are built from phoneLong.Phone.Id, so this must run after the
                // phone insert above has set it. A caller-preset Id skips that insert and is used
                // as is.
                ItemRelation[] itemRelations = new ItemRelation[phoneLong.ItemEntities.Count];
                // Creates one relation per entity, linking that entity's type and Id to the phone
                // with ItemType.Phone and the shared phoneLong.Direction. For example, two
                // entities yield a two-element array.
                for (int i = 0; i < phoneLong.ItemEntities.Count; i++)
                    itemRelations[i] = new ItemRelation(phoneLong.ItemEntities[i].EntityType, phoneLong.ItemEntities[i].Id, ItemType.Phone, phoneLong.Phone.Id, phoneLong.Direction);
                // All relations go in one batch call once the array is filled. With a null or
                // empty ItemEntities list, this whole step, including the call, is skipped.
                ItemRelationOps.Insert(access, itemRelations);
            }

            //insert itemNew if passed
            if (itemNew != null)
            {
                // ItemId is overwritten with the phone's Id whatever value the caller set, which
                // is why this step follows the phone insert.
                itemNew.ItemId = phoneLong.Phone.Id;
                EntityDao<ItemNew>.Insert(access, itemNew);
            }

            // Returns the new Id when the phone was inserted here, or the caller's preset Id
            // otherwise; relations and itemNew are written in either case.
            return phoneLong.Phone.Id;
        }

        #region Phone Indexing

        /// <summary>
        /// Set the index field for a single Phone row
        /// </summary>
        public static void UpdateIndexField(Access access, Guid id)
        {
            // Marks one phone row with DBIndexUpdateMethod.UpdatedInDB, bound by its enum name.
            // SetReIndexFlag runs this same query and differs only in writing
            // RequireFullIndexUpdate instead.
            string query = Queries.Phone.UpdateIndexFieldQuery;
            Parameters parameters = new Parameters();
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABpAGQA"), id);
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABpAG4AZABlAHgAVQBwAGQAYQB0AGUA"), DBIndexUpdateMethod.UpdatedInDB.ToString());

            access.ExecuteCommand(query, parameters, 30);
        }

        /// <summary>Return PhoneIndex objects for given indexUpdateMethod</summary>
        public static IList<PhoneIndex> GetPhonesForIndex(Access access, DBIndexUpdateMethod indexUpdate)
        {
            // The timing scope wraps the whole load, and its label is formatted with the requested
            // indexUpdate value. Returning from inside the using block still disposes the scope
            // after LoadAll has produced the list, so the measured span covers the query.
            using (MeasureExecutionTime ignored = new MeasureExecutionTime(string.Format(StringDecoder.DecodeBase64Unicode("RwBlAHQAUABoAG8AbgBlAHMARgBvAHIASQBuAGQAZQB4ADoAewAwAH0A"), indexUpdate)))
            {
                Parameters parameters = new Parameters();
                string sql = Queries.Phone.PhoneIndexItemLoadByIndexUpdateQuery;
                // The state is bound as the enum name, the same form UpdateIndexField and
                // SetReIndexFlag use when writing it.
                parameters.Add(StringDecoder.DecodeBase64Unicode("QABpAG4AZABlAHgAVQBwAGQAYQB0AGUA"), indexUpdate.ToString());

                return EntityDao.LoadAll<PhoneIndex>(access, sql, parameters, 120);
            }
        }

        /// <summary>PhoneIds that are flagged reIndex or new</summary>
        public static IList<Guid> GetAllRequireIndexPhoneIdsQuery(Access access)
        {
            // Binds two index states, UpdatedInDB and RequireFullIndexUpdate, both by enum name
            // under two parameter names, and loads the result as plain Guid values rather than
            // entities.
            string sql = Queries.Phone.GetAllRequireIndexPhoneIdsQuery;
            Parameters parameters = new Parameters();
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABpAG4AZABlAHgAVQBwAGQAYQB0AGUAMQA="), DBIndexUpdateMethod.UpdatedInDB.ToString());
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABpAG4AZABlAHgAVQBwAGQAYQB0AGUAMgA="), DBIndexUpdateMethod.RequireFullIndexUpdate.ToString());

            return EntityDao.LoadAll<Guid>(access, sql, parameters, 120);
        }

        /// <summary>
        /// Flags one phone for a full re-index by writing RequireFullIndexUpdate through the same
        /// update query UpdateIndexField uses. Ids flagged this way carry one of the two states
        /// GetAllRequireIndexPhoneIdsQuery binds.
        /// </summary>
        public static void SetReIndexFlag(Access access, Guid id)
        {
            string query = Queries.Phone.UpdateIndexFieldQuery;
            Parameters parameters = new Parameters();
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABpAGQA"), id);
            parameters.Add(StringDecoder.DecodeBase64Unicode("QABpAG4AZABlAHgAVQBwAGQAYQB0AGUA"), DBIndexUpdateMethod.RequireFullIndexUpdate.ToString());

            access.ExecuteCommand(query, parameters, 30);
        }

        #endregion
    }
}
