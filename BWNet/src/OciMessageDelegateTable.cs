using System;
using System.Collections;

namespace BWNet
{
    /// <summary>
    /// The OciMessageDelegateTable Class is the interface that must be used in order to hook all OCI related events in a gernerinc manner
    /// The implementation is fairly simple (singleton class with hashtable for fast access)
    /// </summary>
    public class OciMessageDelegateTable
    {
        /// <summary>
        /// connection error - generic connection failure event. It can be triggered in response to various connection instabilities.
        /// it's the responsibility of the Connection class to try and re-establish a connection
        /// </summary>
        public delegate void OnConnectionError();
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnErrorResponse(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnUserMeetMeConferencingGetBridgeListResponse(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnUserMeetMeConferencingGetConferenceListResponse(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnSystemSoftwareVersionGetResponse(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnGroupMeetMeConferencingGetInstanceResponse17sp4(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnUserMeetMeConferencingGetConferenceResponse19(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnUserMeetMeConferencingAddConferenceResponse19(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnLoginResponse14sp4(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnOCIDataResponse(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnSuccessResponse(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnUserMeetMeConferencingGetConferenceResponse(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnUserMeetMeConferencingAddConferenceResponse(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnOCIResponse(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnSystemDomainGetListResponse(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnUserGetResponse15sp2(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnAuthenticationResponse(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnGroupMeetMeConferencingGetInstanceResponse19(OCICommand responseCommand);
        /// <summary>
        /// This is a delegate for an OCI message (as in <see cref="System.Delegate"/>)
        /// At this point of the session, it's up to the class that implements the message to
        /// define the content of the implementation of the delegate.
        /// </summary>
        public delegate void OnUserMeetMeConferencingGetConferenceResponse20(OCICommand responseCommand);
                                                                                       

        /// <summary> 
        /// The singleton instance of the class
        /// </summary>
        private static OciMessageDelegateTable ociDelegateTable = null;

        /// <summary>
        /// This method is called to obtain an instance of the singleton class
        /// </summary>
        /// <returns> the singleton instance </returns>
        public static OciMessageDelegateTable GetMessageDelegateTable()
        {
            // The null check and the assignment are not locked, so two threads that call this at
            // the same time can each create a separate instance and end up with different tables.
            if( ociDelegateTable == null )
            {
                // The public constructor also lets callers create their own tables, and
                // subscriptions made on those are not seen through this accessor.
                ociDelegateTable = new OciMessageDelegateTable();
            }
            // All callers of this accessor share one table, so a subscription made anywhere is
            // reachable from every caller.
            return ociDelegateTable;
        }

        /// <summary>
        /// Clears all subscriptions that are no longer valid
        /// </summary>
        public void ClearAllSubscriptions()
        {
            // The per-type delegate fields are cleared with the table, so handlers from before the
            // clear do not come back with the next subscription to a type.
            msgDelegateTable.Clear();
            onConnectionError = null;
            onErrorResponse = null;
            onUserMeetMeConferencingGetBridgeListResponse = null;
            onUserMeetMeConferencingGetConferenceListResponse = null;
            onSystemSoftwareVersionGetResponse = null;
            onGroupMeetMeConferencingGetInstanceResponse17sp4 = null;
            onUserMeetMeConferencingGetConferenceResponse19 = null;
            onUserMeetMeConferencingAddConferenceResponse19 = null;
            onLoginResponse14sp4 = null;
            onOCIDataResponse = null;
            onSuccessResponse = null;
            onUserMeetMeConferencingGetConferenceResponse = null;
            onUserMeetMeConferencingAddConferenceResponse = null;
            onOCIResponse = null;
            onSystemDomainGetListResponse = null;
            onUserGetResponse15sp2 = null;
            onAuthenticationResponse = null;
            onGroupMeetMeConferencingGetInstanceResponse19 = null;
            onUserMeetMeConferencingGetConferenceResponse20 = null;
        }

        /// <summary>
        /// The content (Delegate) of the hashtable is a concatenation (via the "+" sign) of delegates
        /// Since the hashtable key is of type string, every OCI message is matched through its type
        /// </summary>
        private Hashtable msgDelegateTable = new Hashtable();
        /// <summary>
        /// The public constructor
        /// </summary>
        public OciMessageDelegateTable()
        {
        }

        /// <summary>
        /// Start of Section that holds actual delegates
        /// </summary>
        OnConnectionError onConnectionError;

        /// <summary>
        /// Each field below holds the combined handlers for one message type. The field that
        /// matches a type is the value last written into the table under that type's key.
        /// </summary>
        OnErrorResponse onErrorResponse;

        OnUserMeetMeConferencingGetBridgeListResponse onUserMeetMeConferencingGetBridgeListResponse;

        OnUserMeetMeConferencingGetConferenceListResponse onUserMeetMeConferencingGetConferenceListResponse;

        OnSystemSoftwareVersionGetResponse onSystemSoftwareVersionGetResponse;

        OnGroupMeetMeConferencingGetInstanceResponse17sp4 onGroupMeetMeConferencingGetInstanceResponse17sp4;

        OnUserMeetMeConferencingGetConferenceResponse19 onUserMeetMeConferencingGetConferenceResponse19;

        OnUserMeetMeConferencingAddConferenceResponse19 onUserMeetMeConferencingAddConferenceResponse19;

        OnLoginResponse14sp4 onLoginResponse14sp4;

        OnOCIDataResponse onOCIDataResponse;

        OnSuccessResponse onSuccessResponse;

        OnUserMeetMeConferencingGetConferenceResponse onUserMeetMeConferencingGetConferenceResponse;

        OnUserMeetMeConferencingAddConferenceResponse onUserMeetMeConferencingAddConferenceResponse;

        OnOCIResponse onOCIResponse;

        OnSystemDomainGetListResponse onSystemDomainGetListResponse;

        OnUserGetResponse15sp2 onUserGetResponse15sp2;

        OnAuthenticationResponse onAuthenticationResponse;

        OnGroupMeetMeConferencingGetInstanceResponse19 onGroupMeetMeConferencingGetInstanceResponse19;

        OnUserMeetMeConferencingGetConferenceResponse20 onUserMeetMeConferencingGetConferenceResponse20;

        /// <summary>
        /// Forwards the command to the delegates subscribed to its type.
        /// Exceptions raised while forwarding are swallowed.
        /// </summary>
        /// <param name="command"> the command holding the message that is to be forwarded </param>
        public void ProcessMessage( OCICommand command )
        {
            // Any exception, including a null command or a failing subscriber, ends processing of
            // this message silently and is never passed back to the caller.
            try
            {
                Type type = command.GetType();
                // DynamicInvoke takes its arguments as an object array. The single element must be
                // the command because every response delegate takes one OCICommand parameter.
                Object []args = new Object[1];
                args[0] = command;
                // Lookup uses type.ToString(), which is the namespace-qualified type name, while
                // the subscription methods store bare names such as "ErrorResponse"; a command
                // only reaches its subscribers when the two strings match exactly.
                Delegate del = (Delegate)msgDelegateTable[type.ToString()];
                // A message type with no subscriber has no table entry, so it is dropped without
                // any notice.
                if( del != null )
                {
                    // DynamicInvoke calls every method in the combined delegate in subscription
                    // order. If one subscriber throws, the subscribers after it in the list are
                    // not called for this message.
                    del.DynamicInvoke(args);
                }
            }
            catch( Exception )
            {
            }

        }

        /// <summary>
        /// This method is used by a client to subscribe to the connection error message
        /// NOTE that there is an implicit key here that is defined by the "ConnectionError" string
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="connectionError"> the callback </param>
        public void ConnectionErrorSubscription(OnConnectionError connectionError)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onConnectionError += connectionError;
            // The field keeps the growing multicast delegate and the table entry is overwritten
            // with the combined result each time. Subscribing the same handler twice makes it run
            // twice per event.
            msgDelegateTable["ConnectionError"] = onConnectionError;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the SystemSoftwareVersionGetResponse message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void SystemSoftwareVersionGetResponseSubscription(OnSystemSoftwareVersionGetResponse responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onSystemSoftwareVersionGetResponse += responseMessage;
            // The key string is written separately from the method name and must match the name
            // used for lookup exactly; a typo here means the handlers are never called.
            msgDelegateTable["SystemSoftwareVersionGetResponse"] = onSystemSoftwareVersionGetResponse;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the UserMeetMeConferencingAddConferenceResponse message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void UserMeetMeConferencingAddConferenceResponseSubscription(OnUserMeetMeConferencingAddConferenceResponse responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onUserMeetMeConferencingAddConferenceResponse += responseMessage;
            // The versioned keys below, such as the ones ending in 19 or 20, are separate entries.
            // A subscriber to one version never receives the others.
            msgDelegateTable["UserMeetMeConferencingAddConferenceResponse"] = onUserMeetMeConferencingAddConferenceResponse;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the UserMeetMeConferencingAddConferenceResponse19 message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void UserMeetMeConferencingAddConferenceResponse19Subscription(OnUserMeetMeConferencingAddConferenceResponse19 responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onUserMeetMeConferencingAddConferenceResponse19 += responseMessage;
            // This key is independent of the unversioned AddConference key, so a handler receives
            // this response only if it is subscribed to this exact key.
            msgDelegateTable["UserMeetMeConferencingAddConferenceResponse19"] = onUserMeetMeConferencingAddConferenceResponse19;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the UserGetResponse15sp2 message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void UserGetResponse15sp2Subscription(OnUserGetResponse15sp2 responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onUserGetResponse15sp2 += responseMessage;
            // Handlers are only ever added and never removed except by ClearAllSubscriptions, which
            // clears this field with the table.
            msgDelegateTable["UserGetResponse15sp2"] = onUserGetResponse15sp2;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the ErrorResponse message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void ErrorResponseSubscription(OnErrorResponse responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onErrorResponse += responseMessage;
            // The same handler may subscribe to both this key and SuccessResponse if it needs to
            // see every outcome of a request.
            msgDelegateTable["ErrorResponse"] = onErrorResponse;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the UserMeetMeConferencingGetConferenceListResponse message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void UserMeetMeConferencingGetConferenceListResponseSubscription(OnUserMeetMeConferencingGetConferenceListResponse responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onUserMeetMeConferencingGetConferenceListResponse += responseMessage;
            // The entry for this key is replaced with the combined delegate, so all earlier
            // handlers stay registered.
            msgDelegateTable["UserMeetMeConferencingGetConferenceListResponse"] = onUserMeetMeConferencingGetConferenceListResponse;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the LoginResponse14sp4 message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void LoginResponse14sp4Subscription(OnLoginResponse14sp4 responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onLoginResponse14sp4 += responseMessage;
            // The 14sp4 suffix is part of the key, so it must match the suffix of the received
            // type name.
            msgDelegateTable["LoginResponse14sp4"] = onLoginResponse14sp4;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the UserMeetMeConferencingGetConferenceResponse message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void UserMeetMeConferencingGetConferenceResponseSubscription(OnUserMeetMeConferencingGetConferenceResponse responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onUserMeetMeConferencingGetConferenceResponse += responseMessage;
            // This unversioned key is distinct from the 19 and 20 variants that follow.
            msgDelegateTable["UserMeetMeConferencingGetConferenceResponse"] = onUserMeetMeConferencingGetConferenceResponse;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the UserMeetMeConferencingGetConferenceResponse19 message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void UserMeetMeConferencingGetConferenceResponse19Subscription(OnUserMeetMeConferencingGetConferenceResponse19 responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onUserMeetMeConferencingGetConferenceResponse19 += responseMessage;
            // This entry is separate from the unversioned and 20 variants.
            msgDelegateTable["UserMeetMeConferencingGetConferenceResponse19"] = onUserMeetMeConferencingGetConferenceResponse19;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the UserMeetMeConferencingGetConferenceResponse20 message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void UserMeetMeConferencingGetConferenceResponse20Subscription(OnUserMeetMeConferencingGetConferenceResponse20 responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onUserMeetMeConferencingGetConferenceResponse20 += responseMessage;
            // This entry is separate from the unversioned and 19 variants.
            msgDelegateTable["UserMeetMeConferencingGetConferenceResponse20"] = onUserMeetMeConferencingGetConferenceResponse20;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the AuthenticationResponse message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void AuthenticationResponseSubscription(OnAuthenticationResponse responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onAuthenticationResponse += responseMessage;
            // This entry is overwritten each time with the accumulated delegate.
            msgDelegateTable["AuthenticationResponse"] = onAuthenticationResponse;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the GroupMeetMeConferencingGetInstanceResponse17sp4 message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void GroupMeetMeConferencingGetInstanceResponse17sp4Subscription(OnGroupMeetMeConferencingGetInstanceResponse17sp4 responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onGroupMeetMeConferencingGetInstanceResponse17sp4 += responseMessage;
            // The 17sp4 and 19 instance responses use separate keys.
            msgDelegateTable["GroupMeetMeConferencingGetInstanceResponse17sp4"] = onGroupMeetMeConferencingGetInstanceResponse17sp4;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the GroupMeetMeConferencingGetInstanceResponse19 message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void GroupMeetMeConferencingGetInstanceResponse19Subscription(OnGroupMeetMeConferencingGetInstanceResponse19 responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onGroupMeetMeConferencingGetInstanceResponse19 += responseMessage;
            // This entry is distinct from the 17sp4 instance key above.
            msgDelegateTable["GroupMeetMeConferencingGetInstanceResponse19"] = onGroupMeetMeConferencingGetInstanceResponse19;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the SystemDomainGetListResponse message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void SystemDomainGetListResponseSubscription(OnSystemDomainGetListResponse responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onSystemDomainGetListResponse += responseMessage;
            // This entry is overwritten each time with the accumulated delegate.
            msgDelegateTable["SystemDomainGetListResponse"] = onSystemDomainGetListResponse;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the OCIResponse message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void OCIResponseSubscription(OnOCIResponse responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onOCIResponse += responseMessage;
            // The key is matched only against a command whose type name is exactly this string; it
            // is not matched against its subclasses.
            msgDelegateTable["OCIResponse"] = onOCIResponse;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the UserMeetMeConferencingGetBridgeListResponse message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void UserMeetMeConferencingGetBridgeListResponseSubscription(OnUserMeetMeConferencingGetBridgeListResponse responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onUserMeetMeConferencingGetBridgeListResponse += responseMessage;
            // This entry is overwritten each time with the accumulated delegate.
            msgDelegateTable["UserMeetMeConferencingGetBridgeListResponse"] = onUserMeetMeConferencingGetBridgeListResponse;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the SuccessResponse message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void SuccessResponseSubscription(OnSuccessResponse responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onSuccessResponse += responseMessage;
            // The key is looked up by exact type name, so a command of a derived type does not
            // reach these handlers.
            msgDelegateTable["SuccessResponse"] = onSuccessResponse;
        }

        /// <summary>
        /// This method is used by a client to subscribe to the OCIDataResponse message
        /// NOTE that there is an implicit key here that is defined by the message type name
        /// that acts as an action identifier in the lookup hashtable
        /// </summary>
        /// <param name="responseMessage"> the callback </param>
        public void OCIDataResponseSubscription(OnOCIDataResponse responseMessage)
        {
            // Delegate will be as the lowest subType within a family
            // and can thus hold any method of the family (basically a pointer to a method),
            // so you don't have to specialize...
            onOCIDataResponse += responseMessage;
            // The key is looked up by exact type name, so it does not catch other response types.
            msgDelegateTable["OCIDataResponse"] = onOCIDataResponse;
        }

        /// <summary>
        /// This method is used by the connection to trigger the connection error event in a polymorphic way
        /// </summary>
        public void ProcessConnectionError()
        {
            // Nothing is reported to the connection when there are no subscribers or a handler
            // fails.
            try
            {
                // The cast needs the stored value to be an OnConnectionError. Only
                // ConnectionErrorSubscription writes this key, so the cast holds for entries
                // written here.
                OnConnectionError del = (OnConnectionError)msgDelegateTable["ConnectionError"];

                if (del != null)
                {
                    // The handlers take no parameters, so an empty argument array is passed.
                    // Handler exceptions are swallowed in the same way as in ProcessMessage.
                    del.DynamicInvoke(new object[0]);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
