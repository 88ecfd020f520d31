/*
 * Defines protobuf-net contracts for an app store's wire protocol: a Response that carries
 * repeated groups, and a GetAssetRequest that asks for one asset's details. protobuf-net maps each
 * property to the field number in its ProtoMember attribute. Those numbers, not the property names
 * or declaration order, must match the remote schema. A sub-response whose tag is absent from the
 * data stays null. Every class keeps undeclared fields in its own extension object, so they are
 * retained across a read and a rewrite.
 */
using System;
using System.ComponentModel;
using ProtoBuf;
using System.Collections.Generic;

namespace FreeApkDownloader.Market
{
	[Serializable, ProtoContract(Name="Response")]
	public class Response : IExtensible
	{
		/// <summary>
		/// Holds fields this contract doesn't declare. It is created lazily through
		/// GetExtensionObject.
		/// </summary>
		private IExtension extensionObject;

		/// <summary>
		/// The list is readonly and exposed through a getter only, because protobuf-net appends
		/// deserialized groups into this existing list; it must never be null or replaced.
		/// </summary>
		private readonly List<Response.ResponseGroup> _responsegroup = new List<Response.ResponseGroup>();

		public Response()
		{
		}

		/// <summary>
		/// Group format wraps each element in start-group and end-group markers instead of a length
		/// prefix. Changing the format breaks compatibility with data already encoded this way.
		/// </summary>
		[ProtoMember(1, DataFormat=DataFormat.Group, Name="responsegroup")]
		public List<Response.ResponseGroup> Responsegroup
		{
			get
			{
				return this._responsegroup;
			}
		}

		/// <summary>
		/// protobuf-net calls this to store or fetch unknown fields. With createIfMissing false, it
		/// returns null until one has been seen.
		/// </summary>
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}

		[Serializable, ProtoContract(Name="ResponseGroup")]
		public class ResponseGroup : IExtensible
		{
			private IExtension extensionObject;

			/// <summary>
			/// Each sub-response field below stays null unless its tag appears in the data. With
			/// DefaultValue(null), a null field is left out on write.
			/// </summary>
			private ResponseContext _context = null;

			private AppsResponse _appsResponse = null;

			private CommentsResponse _commentsResponse = null;

			private GetAssetResponse _getAssetResponse = null;

			private GetImageResponse _imageResponse = null;

			private CategoriesResponse _categoriesResponse = null;

			private SubCategoriesResponse _subCategoriesResponse = null;

			public ResponseGroup()
			{
			}

			[ProtoMember(2, IsRequired=false, DataFormat=DataFormat.Default, Name="context")]
			[DefaultValue(null)]
			public ResponseContext Context
			{
				get
				{
					return this._context;
				}
				set
				{
					this._context = value;
				}
			}

			[DefaultValue(null)]
			[ProtoMember(3, IsRequired=false, DataFormat=DataFormat.Default, Name="appsResponse")]
			public AppsResponse AppsResponse
			{
				get
				{
					return this._appsResponse;
				}
				set
				{
					this._appsResponse = value;
				}
			}

			[DefaultValue(null)]
			[ProtoMember(4, IsRequired=false, DataFormat=DataFormat.Default, Name="commentsResponse")]
			public CommentsResponse CommentsResponse
			{
				get
				{
					return this._commentsResponse;
				}
				set
				{
					this._commentsResponse = value;
				}
			}

			/// <summary>
			/// The tags are sparse (2, 3, 4, 9, 10, 20, 13), so a new member needs an unused
			/// number.
			/// </summary>
			[ProtoMember(9, IsRequired=false, DataFormat=DataFormat.Default, Name="getAssetResponse")]
			[DefaultValue(null)]
			public GetAssetResponse getAssetResponse
			{
				get
				{
					return this._getAssetResponse;
				}
				set
				{
					this._getAssetResponse = value;
				}
			}

			[DefaultValue(null)]
			[ProtoMember(10, IsRequired=false, DataFormat=DataFormat.Default, Name="imageResponse")]
			public GetImageResponse ImageResponse
			{
				get
				{
					return this._imageResponse;
				}
				set
				{
					this._imageResponse = value;
				}
			}

			[DefaultValue(null)]
			[ProtoMember(20, IsRequired=false, DataFormat=DataFormat.Default, Name="categoriesResponse")]
			public CategoriesResponse CategoriesResponse
			{
				get
				{
					return this._categoriesResponse;
				}
				set
				{
					this._categoriesResponse = value;
				}
			}

			/// <summary>
			/// Tag 13 is declared after tag 20. Only the number matters on the wire.
			/// </summary>
			[DefaultValue(null)]
			[ProtoMember(13, IsRequired=false, DataFormat=DataFormat.Default, Name="subCategoriesResponse")]
			public SubCategoriesResponse SubCategoriesResponse
			{
				get
				{
					return this._subCategoriesResponse;
				}
				set
				{
					this._subCategoriesResponse = value;
				}
			}

			IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{
				return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
			}
		}
	}



	[Serializable, ProtoContract(Name="GetAssetRequest")]
	public class GetAssetRequest : IExtensible
	{
		private string _assetId;

		private IExtension extensionObject;

		private string _directDownloadKey = "";

		public GetAssetRequest()
		{
		}

		/// <summary>
		/// IsRequired makes protobuf-net write this field even when it holds a default value.
		/// </summary>
		[ProtoMember(1, IsRequired=true, Name="assetId", DataFormat=DataFormat.Default)]
		public string assetId
		{
			get
			{
				return this._assetId;
			}
			set
			{
				this._assetId = value;
			}
		}

		/// <summary>
		/// DefaultValue matches the field initializer, so a key left at its initial value is not
		/// written to the wire.
		/// </summary>
		[DefaultValue("")]
		[ProtoMember(2, IsRequired=false, Name="directDownloadKey", DataFormat=DataFormat.Default)]
		public string directDownloadKey
		{
			get
			{
				return this._directDownloadKey;
			}
			set
			{
				this._directDownloadKey = value;
			}
		}

		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}
	}


	[Serializable, ProtoContract(Name="Request")]
	public class Request : IExtensible
	{
		private IExtension extensionObject;

		private RequestContext _context = null;

		private readonly List<Request.RequestGroup> _requestgroup = new List<Request.RequestGroup>();

		public Request()
		{
		}

		[ProtoMember(1, IsRequired=false, DataFormat=DataFormat.Default, Name="context")]
		[DefaultValue(null)]
		public RequestContext Context
		{
			get
			{
				return this._context;
			}
			set
			{
				this._context = value;
			}
		}

		[ProtoMember(2, DataFormat=DataFormat.Group, Name="requestgroup")]
		public List<Request.RequestGroup> Requestgroup
		{
			get
			{
				return this._requestgroup;
			}
		}

		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}

		[Serializable, ProtoContract(Name="RequestGroup")]
		public class RequestGroup : IExtensible
		{
			private IExtension extensionObject;

			private GetAssetRequest _getAssetRequest = null;

			public RequestGroup()
			{
			}

			[ProtoMember(10, IsRequired=false, DataFormat=DataFormat.Default, Name="getAssetRequest")]
			[DefaultValue(null)]
			public GetAssetRequest getAssetRequest
			{
				get
				{
					return this._getAssetRequest;
				}
				set
				{
					this._getAssetRequest = value;
				}
			}

			IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{
				return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
			}
		}
	}

	[Serializable, ProtoContract(Name="RequestContext")]
	public class RequestContext : IExtensible
	{
		private IExtension extensionObject;

		private string _authSubToken = "";

		private int _unknown1;

		private int _version;

		private string _androidId = "";

		private string _deviceAndSdkVersion = "";

		public RequestContext()
		{
		}

		[ProtoMember(1, IsRequired=true, Name="authSubToken", DataFormat=DataFormat.Default)]
		public string AuthSubToken
		{
			get
			{
				return this._authSubToken;
			}
			set
			{
				this._authSubToken = value;
			}
		}

		[ProtoMember(2, IsRequired=true, Name="unknown1", DataFormat=DataFormat.TwosComplement)]
		public int Unknown1
		{
			get
			{
				return this._unknown1;
			}
			set
			{
				this._unknown1 = value;
			}
		}

		[ProtoMember(3, IsRequired=true, Name="version", DataFormat=DataFormat.TwosComplement)]
		public int Version
		{
			get
			{
				return this._version;
			}
			set
			{
				this._version = value;
			}
		}

		[ProtoMember(4, IsRequired=true, Name="androidId", DataFormat=DataFormat.Default)]
		public string AndroidId
		{
			get
			{
				return this._androidId;
			}
			set
			{
				this._androidId = value;
			}
		}

		[DefaultValue("")]
		[ProtoMember(5, IsRequired=false, Name="deviceAndSdkVersion", DataFormat=DataFormat.Default)]
		public string DeviceAndSdkVersion
		{
			get
			{
				return this._deviceAndSdkVersion;
			}
			set
			{
				this._deviceAndSdkVersion = value;
			}
		}

		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}
	}

	[Serializable, ProtoContract(Name="GetAssetResponse")]
	public class GetAssetResponse : IExtensible
	{
		private IExtension extensionObject;

		private readonly List<GetAssetResponse.InstallAsset> _installasset = new List<GetAssetResponse.InstallAsset>();

		public GetAssetResponse()
		{
		}

		[ProtoMember(1, DataFormat=DataFormat.Group, Name="installasset")]
		public List<GetAssetResponse.InstallAsset> installasset
		{
			get
			{
				return this._installasset;
			}
		}

		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}

		[Serializable, ProtoContract(Name="InstallAsset")]
		public class InstallAsset : IExtensible
		{
			private IExtension extensionObject;

			private string _blobUrl = "";

			private string _downloadAuthCookieName = "";

			private string _downloadAuthCookieValue = "";

			public InstallAsset()
			{
			}

			[DefaultValue("")]
			[ProtoMember(6, IsRequired=false, Name="blobUrl", DataFormat=DataFormat.Default)]
			public string blobUrl
			{
				get
				{
					return this._blobUrl;
				}
				set
				{
					this._blobUrl = value;
				}
			}

			[DefaultValue("")]
			[ProtoMember(13, IsRequired=false, Name="downloadAuthCookieName", DataFormat=DataFormat.Default)]
			public string downloadAuthCookieName
			{
				get
				{
					return this._downloadAuthCookieName;
				}
				set
				{
					this._downloadAuthCookieName = value;
				}
			}

			[DefaultValue("")]
			[ProtoMember(14, IsRequired=false, Name="downloadAuthCookieValue", DataFormat=DataFormat.Default)]
			public string downloadAuthCookieValue
			{
				get
				{
					return this._downloadAuthCookieValue;
				}
				set
				{
					this._downloadAuthCookieValue = value;
				}
			}

			IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{
				return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
			}
		}
	}

	/// <summary>
	/// Nothing reads the fields of this and the sub-responses below; each keeps what it receives in its extension object.
	/// </summary>
	[Serializable, ProtoContract(Name="ResponseContext")]
	public class ResponseContext : IExtensible
	{
		private IExtension extensionObject;

		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}
	}

	[Serializable, ProtoContract(Name="AppsResponse")]
	public class AppsResponse : IExtensible
	{
		private IExtension extensionObject;

		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}
	}

	[Serializable, ProtoContract(Name="CommentsResponse")]
	public class CommentsResponse : IExtensible
	{
		private IExtension extensionObject;

		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}
	}

	[Serializable, ProtoContract(Name="GetImageResponse")]
	public class GetImageResponse : IExtensible
	{
		private IExtension extensionObject;

		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}
	}

	[Serializable, ProtoContract(Name="CategoriesResponse")]
	public class CategoriesResponse : IExtensible
	{
		private IExtension extensionObject;

		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}
	}

	[Serializable, ProtoContract(Name="SubCategoriesResponse")]
	public class SubCategoriesResponse : IExtensible
	{
		private IExtension extensionObject;

		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}
	}
}
