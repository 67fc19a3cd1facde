/*
 * Holds one API request: its path, optional form data and typed callbacks. ParseResult turns the
 * JSON reply into a T and stores it. CallSuccess and CallError then pass that stored result on, so
 * parsing must happen first or they receive default(T).
 */
using System;
using Beldera.Common;
using Beldera.Gameserver.Common;
using Beldera.Gameserver.Model;
using Newtonsoft.Json;

using UnityEngine;


namespace Beldera.Gameserver {
    public class Request<T> : IRequest where T:IAPIResult,new() {
        public string request;
        public Action<T> success;
        public Action<T> error;
        public WWWForm postData;
        public bool IgnoreVersion { get; set; }
        

        public T result;

        public Request(string request, Action<T> success = null, Action<T> error = null, WWWForm postData = null) {
            IgnoreVersion = false;
            this.request = request;
            this.success = success;
            this.error = error;
            this.postData = postData;
        }
        
        public IAPIResult ParseResult(string result) {
            try {
                this.result = JsonConvert.DeserializeObject<T>(result);
            } catch(Exception e) {
                // On a parse failure, a new T carries the exception message in error instead of
                // the exception propagating.
                this.result = new T();
                this.result.error = "Failed to parse data: " + e.Message;
            }
            return this.result;
        }

        public void CallError() {
            if(error != null)
                error(result);
        }

		public void CallSuccess() {
            if(success != null)
                success(result);
        }

		public WWWForm GetPostData() {
			// The form is created on first use and kept, so later calls return the same instance.
			if(postData == null)
				postData = new WWWForm();
            return postData;
        }
    }
}
