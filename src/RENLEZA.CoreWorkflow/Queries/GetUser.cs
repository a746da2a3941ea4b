/*
 * Defines a row type for a user query result and a data handler for it. The row holds one Guid and
 * twenty-three string properties, and each property carries a column index from 0 to 23 along with
 * flags that include it in equality and in ToString. ToString reads those flags through reflection
 * and builds a multi-line description. The handler reports the row type and creates either a
 * single row or an empty array of rows.
 */
using System;
using LogicBase.Framework;
using LogicBase.Core.Data;

namespace GetUser.SqlQuery{
	/// <summary>
	/// Together with IncludeInToString on each property, the CustomToString marker on this class is
	/// what ToString checks before building its property listing.
	/// </summary>
	[ Serializable ]
	[ CustomEquals ]
	[ CustomToString ]
	public class GetUserResult{
		private System.Guid _guid;
		/// <summary>
		/// Column indices run from 0 to 23 without gaps, one per property; a new property needs the
		/// next unused index.
		/// </summary>
		[ ReturnedColumn( 0 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public System.Guid Guid{
			get{
				return _guid ;
			}
			set{
				_guid = value ;
				}
			}
		private string _name;
		[ ReturnedColumn( 1 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Name{
			get{
				return _name ;
			}
			set{
				_name = value ;
				}
			}
		private string _domain;
		[ ReturnedColumn( 2 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Domain{
			get{
				return _domain ;
			}
			set{
				_domain = value ;
				}
			}
		private string _personalTitle;
		[ ReturnedColumn( 3 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string PersonalTitle{
			get{
				return _personalTitle ;
			}
			set{
				_personalTitle = value ;
				}
			}
		private string _givenName;
		[ ReturnedColumn( 4 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string GivenName{
			get{
				return _givenName ;
			}
			set{
				_givenName = value ;
				}
			}
		private string _initials;
		[ ReturnedColumn( 5 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Initials{
			get{
				return _initials ;
			}
			set{
				_initials = value ;
				}
			}
		private string _surname;
		[ ReturnedColumn( 6 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Surname{
			get{
				return _surname ;
			}
			set{
				_surname = value ;
				}
			}
		private string _displayName;
		[ ReturnedColumn( 7 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string DisplayName{
			get{
				return _displayName ;
			}
			set{
				_displayName = value ;
				}
			}
		private string _officeLocation;
		[ ReturnedColumn( 8 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string OfficeLocation{
			get{
				return _officeLocation ;
			}
			set{
				_officeLocation = value ;
				}
			}
		private string _officeTelephone;
		[ ReturnedColumn( 9 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string OfficeTelephone{
			get{
				return _officeTelephone ;
			}
			set{
				_officeTelephone = value ;
				}
			}
		private string _email;
		[ ReturnedColumn( 10 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Email{
			get{
				return _email ;
			}
			set{
				_email = value ;
				}
			}
		private string _jobTitle;
		[ ReturnedColumn( 11 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string JobTitle{
			get{
				return _jobTitle ;
			}
			set{
				_jobTitle = value ;
				}
			}
		private string _department;
		[ ReturnedColumn( 12 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Department{
			get{
				return _department ;
			}
			set{
				_department = value ;
				}
			}
		private string _company;
		[ ReturnedColumn( 13 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Company{
			get{
				return _company ;
			}
			set{
				_company = value ;
				}
			}
		private string _homeTelephone;
		[ ReturnedColumn( 14 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string HomeTelephone{
			get{
				return _homeTelephone ;
			}
			set{
				_homeTelephone = value ;
				}
			}
		private string _mobile;
		[ ReturnedColumn( 15 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Mobile{
			get{
				return _mobile ;
			}
			set{
				_mobile = value ;
				}
			}
		private string _pager;
		[ ReturnedColumn( 16 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Pager{
			get{
				return _pager ;
			}
			set{
				_pager = value ;
				}
			}
		private string _facsimile;
		[ ReturnedColumn( 17 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Facsimile{
			get{
				return _facsimile ;
			}
			set{
				_facsimile = value ;
				}
			}
		private string _streetAddress;
		[ ReturnedColumn( 18 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string StreetAddress{
			get{
				return _streetAddress ;
			}
			set{
				_streetAddress = value ;
				}
			}
		private string _pOBox;
		[ ReturnedColumn( 19 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string POBox{
			get{
				return _pOBox ;
			}
			set{
				_pOBox = value ;
				}
			}
		private string _city;
		[ ReturnedColumn( 20 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string City{
			get{
				return _city ;
			}
			set{
				_city = value ;
				}
			}
		private string _state;
		[ ReturnedColumn( 21 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string State{
			get{
				return _state ;
			}
			set{
				_state = value ;
				}
			}
		private string _zip;
		[ ReturnedColumn( 22 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Zip{
			get{
				return _zip ;
			}
			set{
				_zip = value ;
				}
			}
		private string _country;
		[ ReturnedColumn( 23 ) ]
		[ IncludeInEquals ]
		[ IncludeInToString ]
		public string Country{
			get{
				return _country ;
			}
			set{
				// Country holds the last index, 23.
				_country = value ;
				}
			}
			/// <summary>
			/// Builds a text description only when the runtime type carries CustomToString, so the
			/// reflection work happens on every call.
			/// </summary>
			public override string ToString(){
			            Type thisType = this.GetType();
			            // Passing true also searches base classes, so a subclass would still get
			            // the custom format if the attribute is inheritable.
			            object[] customToStringAttributes = thisType.GetCustomAttributes(typeof(CustomToStringAttribute), true);
			            if( customToStringAttributes.Length > 0 )
			            {
			                string customToStringResult = "Type: " + thisType.Name;
			                // GetProperties returns public properties, and reflection does not
			                // promise their order, so line order can differ from the column order.
			                foreach( var property in thisType.GetProperties() )
			                {
			                    // Properties without IncludeInToString are skipped, which keeps
			                    // any future helper property out of the text.
			                    if( property.GetCustomAttributes(typeof(IncludeInToStringAttribute), true).Length > 0 )
			                    {
			                        // A null string value concatenates as empty, giving a line
			                        // such as "Email: " with nothing after it. A Guid prints in
			                        // its standard hyphenated form.
			                        customToStringResult = customToStringResult + Environment.NewLine + property.Name + ": " + property.GetValue(this, null);
			                    }
			                }
						
			                // A full result reads "Type: GetUserResult", then one line per flagged
			                // property, for example "Name: jdoe".
			                return customToStringResult;
			            }
						
			            // Reached only if the type lacks CustomToString, which gives the default
			            // type-name text.
			            return base.ToString();
						
			}
		}
		/// <summary>
		/// Ties the framework's data handling to GetUserResult by returning it as the data type and
		/// creating instances of it.
		/// </summary>
		public class GetUserResultDataHandler : AbstractDataHandler, IMultipleValueDataHandler{
			public override System.Type DataType{
				get{
				return typeof( GetUserResult );
			}
			}
			/// <summary>
			/// With array true it returns a new zero-length GetUserResult array; with array false
			/// it returns a single new row.
			/// </summary>
			public override object CreateNew( bool array ){
				if ( array )
				{
				return Array.CreateInstance( DataType, 0 );
			}
				// Works because GetUserResult has an implicit public parameterless constructor;
				// adding only parameterized constructors would make this call throw.
				return Activator.CreateInstance( DataType );
			}
			/// <summary>
			/// Returning false means this handler declares that it accepts conversion from no type
			/// at all.
			/// </summary>
			protected override bool CanConvertFrom( Type t ){
				return false;
			}
		}
	}
