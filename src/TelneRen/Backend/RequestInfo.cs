/*
 * Holds the HTTP verb, route and optional body of a backend request. The two-argument constructor
 * leaves body null.
 */
namespace TelneRen.Backend{
	public struct RequestInfo {
		public string method; // Can be get, post, put or delete
		public string route;
		public string body;
		public RequestInfo (string method, string route) : this (method, route, null) {}
		
		public RequestInfo (string method, string route, string body) {
			this.method = method;
			this.route = route;
			this.body = body;
		}
	}
}
