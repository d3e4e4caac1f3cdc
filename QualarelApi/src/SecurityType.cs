using System;

namespace Qualarel.Api
{
	public class SecurityType
	{
		/** Index: no security.              */
		public const int None         =  0;//000000000000b;
	
		/** Index: mandatory SN.              */
		public const int SNValid      =  1;//000000000001b;
	
		/** Index: user static security.      */
		public const int UserStatic   =  2;//000000000010b;
	
		/** Index: user dynamic security.    */
		public const int UserDynamic  =  4;//000000000100b;
		
		/** Index: requested by server.      */
		public const int Server       =  8;//000000001000b;
	}
}
