/*
 * Keeps pending background requests grouped by item Id, merges add and remove requests for each
 * Id, and hands them out one at a time while keeping running totals. GetCounts,
 * AcknowledgeDispatch and Dequeue each lock syncRoot, and ApplyRequest runs only inside
 * AcknowledgeDispatch's lock. Dequeue takes a request out and raises dispatchedCount without
 * lowering totalCount. The next AcknowledgeDispatch subtracts those dispatched requests from
 * totalCount and resets dispatchedCount before it applies its own request. Until then, GetCounts
 * still counts dispatched requests in the total.
 */
using System.Collections.Generic;
using System.Reflection;
using log4net;
using App.ItemStatus.Models;
using PELDEBEX.Client.Framework.Background.EventArgs;
using PELDEBEX.Client.Framework.Background.Types;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.Common;

namespace BackgroundQueue
{
    /// <summary>
    /// Request dealer for request queue.
    /// </summary>
    internal class RequestQueue
    {
        /// <summary>
        /// When requests arrive through ApplyRequest, each list holds at most one request of each
        /// RequestType. An Id is removed as soon as its list empties.
        /// </summary>
        private readonly Dictionary<System.Guid, List<RequestInfo>> requests;
        private readonly ItemType itemType;
        /// <summary>
        /// Counts the requests Dequeue has handed out since the last AcknowledgeDispatch.
        /// </summary>
        private int dispatchedCount;
        /// <summary>
        /// Counts the requests ApplyRequest has added minus those it has removed. Dispatched
        /// requests are subtracted only when AcknowledgeDispatch folds them in.
        /// </summary>
        private int totalCount;
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly object syncRoot = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Item type.</param>
        public RequestQueue(ItemType type)
        {
            itemType = type;
            totalCount = 0;
            dispatchedCount = 0;
            requests = new Dictionary<System.Guid, List<RequestInfo>>();
        }

        /// <summary>
        ///  Item type. 
        /// </summary>
        public ItemType GetItemType()
        {
            return itemType;
        }

        /// <summary>
        /// Get number information.
        /// </summary>
        /// <returns>Number information.</returns>
        public ItemCounts GetCounts()
        {
            using (TimedLock.Lock(syncRoot))
            {
                try
                {
                    // Both values are read under the same lock, so the two counts are consistent
                    // with each other.
                    return new ItemCounts(totalCount, dispatchedCount);
                }
                catch (System.Exception e)
                {
                    // Logs a fixed message with the exception, then rethrows it unchanged.
                    // AcknowledgeDispatch and Dequeue do the same.
                    Log.Error(TextHelpers.DecodeBase64Unicode("RgBhAGkAbABlAGQAIAB0AG8AIABnAGUAdAAgAEMAbwB1AG4AdABJAG4AZgBvACEA"), e);
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Add a request to queue.
        /// </summary>
        /// <param name="request">Request info to be added.</param>
        public bool AcknowledgeDispatch(RequestInfo request)
        {
            using (TimedLock.Lock(syncRoot))
            {
                try
                {
                    // The dispatched requests are folded in even when ApplyRequest then rejects
                    // the request. For example, with total 3 and dispatched 2, the total becomes 1
                    // and dispatched becomes 0; adding a new Id then makes the total 2.
                    totalCount -= dispatchedCount;
                    dispatchedCount = 0;
                    return ApplyRequest(request);
                }
                catch (System.Exception e)
                {
                    Log.Error(TextHelpers.DecodeBase64Unicode("RgBhAGkAbABlAGQAIAB0AG8AIABhAGQAZAAgAHIAZQBxAHUAZQBzAHQAcwAgAHQAbwAgAHEAdQBlAHUAZQAhAA=="), e);
                    throw;
                }
            }
        }

        // 已经对syncRoot加锁
        private bool ApplyRequest(RequestInfo request)
        {
            bool result = false;

            if (requests.ContainsKey(request.Id))
            {
                List<RequestInfo> requestList = requests[request.Id];   //某ID期限的所有请求类型
                if (request.IfAdd)  //外部请求加入新请求
                {
                    bool exsited = false;
                    for (int i = 0; i < requestList.Count; i++)//某ID期限所有请求类型循环
                    {
                        RequestInfo info = requestList[i];//第i个请求类型
                        if (request.RequestType == info.RequestType)  //检查新请求是否已存在
                        {
                            // A replacement keeps totalCount unchanged and leaves result false, so
                            // the caller gets false in this case.
                            requestList[i] = request; //相同的请求对象作替换
                            exsited = true;
                            break;
                        }
                    }

                    // A RequestType other than the three below that is not already in the list is
                    // dropped, and the method returns false.
                    if (!exsited)//假如不存在
                    {
                        // An update cancels the Id's pending delete requests before it is
                        // appended. For example, [DeleteOnAnyFailure] becomes
                        // [UpdateFromHereOnly], and totalCount goes down 1 and up 1.
                        if (request.RequestType == RequestType.UpdateFromHereOnly)//若外部请求的是更新
                        {
                            // Walking backwards keeps RemoveAt from shifting entries that have not
                            // been visited yet.
                            for (int i = requestList.Count - 1; i >= 0; i--)//倒序搜索第i个请求
                            {
                                RequestInfo info = requestList[i];
                                if (info.RequestType == RequestType.DeleteOnFoundFailure || info.RequestType == RequestType.DeleteOnAnyFailure)
                                {
                                    requestList.RemoveAt(i);
                                    totalCount--;
                                }
                            }
                            requestList.Add(request);//且追加更新请求
                            totalCount++;
                            result = true;
                        }
                        else if (request.RequestType == RequestType.DeleteOnAnyFailure)//若外部请求的是删除
                        {
                            requestList.Add(request);//追加删除请求
                            totalCount++;
                            result = true;
                        }
                        else if (request.RequestType == RequestType.DeleteOnFoundFailure)
                        {
                            requestList.Add(request);
                            totalCount++;
                            result = true;
                        }
                    }
                }
                else//外部请求删除现有请求
                {
                    // Only the matching entry found first from the end is removed. Since each type
                    // appears at most once, that is the only match.
                    for (int i = requestList.Count - 1; i >= 0; i--) //倒序搜索
                    {
                        RequestInfo info = requestList[i];  //查找到第i个请求类型
                        if (request.RequestType == info.RequestType)  //判断是否是待删请求
                        {
                            requestList.RemoveAt(i);  //删除该请求
                            totalCount--;
                            result = true;
                            break;
                        }
                    }
                    // Dropping empty lists lets Dequeue read index 0 of any stored list without a
                    // check.
                    if (requestList.Count == 0)
                        requests.Remove(request.Id);
                }
            }
            else   //当不存在的情况下
            {
                // A removal for an unknown Id does nothing and returns false.
                if (request.IfAdd)  //且用户请求为加入
                {
                    List<RequestInfo> requestList = new List<RequestInfo>(); //新建一个List类行队列
                    requestList.Add(request);   //追加用户请求
                    requests[request.Id] = requestList; //以Request中ID作为索引，存储本次请求
                    totalCount++;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Retrieve the first request.
        /// </summary>
        /// <returns>Request info.</returns>
        public RequestInfo Dequeue()
        {
            using (TimedLock.Lock(syncRoot))
            {
                try
                {
                    // Takes whichever Id the dictionary enumerates first. Dictionary enumeration
                    // order is not guaranteed, so requests from different Ids do not come out
                    // first-in first-out.
                    Dictionary<System.Guid, List<RequestInfo>>.Enumerator enumerator = requests.GetEnumerator();

                    if (!enumerator.MoveNext())
                    {
                        // An empty queue returns null and leaves both counts unchanged.
                        return null;
                    }
                    KeyValuePair<System.Guid, List<RequestInfo>> current = enumerator.Current;

                    // Within one Id, the head of the list goes out first.
                    RequestInfo info = current.Value[0];
                    current.Value.RemoveAt(0);

                    dispatchedCount++;
                    if (current.Value.Count == 0)
                        requests.Remove(current.Key);
                    return info;
                }
                catch (System.Exception e)
                {
                    Log.Error(TextHelpers.DecodeBase64Unicode("RgBhAGkAbABlAGQAIAB0AG8AIABmAGUAdABjAGgAIAB0AGgAZQAgAG4AZQB4AHQAIAByAGUAcQB1AGUAcwB0ACEA"), e);
                    throw;
                }
            }
        }
    }
}
