namespace MeldaRen.Core.Data.LinqToSql
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    using MeldaRen.Core.Properties;
    using MeldaRen.Core.Constants;
    using System;
    
    
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="BETA_Members")]
	public class DataClassesDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
        public DataClassesDataContext() : 
				base(Settings.Default.BETA_MembersConnectionString, mappingSource)
		{
		}
		
		public DataClassesDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public DataClassesDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		public DataClassesDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public DataClassesDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}

		public System.Data.Linq.Table<PriceLevel> PriceLevels
		{
			get
			{
				return this.GetTable<PriceLevel>();
			}
		}
		
		public System.Data.Linq.Table<Title> Titles
		{
			get
			{
				return this.GetTable<Title>();
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.PriceLevels")]
    [global::System.Runtime.Serialization.DataContractAttribute()]
    public class PriceLevel : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        
        private System.Nullable<System.Int16> _AgeRangeEnd;
        
        private System.Nullable<System.Int16> _AgeRangeStart;
        
        private System.Nullable<int> _BackColor;
        
        private string _Description;
        
        private System.Nullable<int> _ForeColor;
        
        private string _ID;
        
        private string _InfringementPriceLevelID;
        
        private double _LoyaltyPointThreshold;
        
        private System.Nullable<byte> _MembersInd;
        
        private string _NextPriceLevelID;
        
        private System.Nullable<byte> _NonMembersInd;
        
        private System.Guid _rowguid;
        
        private System.Nullable<byte> _ForceBookingPaymentInd;

        private string _SmartCardReference;

        private System.Nullable<byte> _ConnectNonMembersInd;

        private System.Nullable<byte> _ForcePaymentViaConnectInd;

        private System.Nullable<byte> _KioskNonMembersInd;

        public PriceLevel()
        {
            this.Initialize();
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AgeRangeEnd", DbType="SmallInt")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public System.Nullable<System.Int16> AgeRangeEnd
        {
            get
            {
                return this._AgeRangeEnd;
            }
            set
            {
                if ((this._AgeRangeEnd != value))
                {
                    this.SendPropertyChanging();
                    this._AgeRangeEnd = value;
                    this.SendPropertyChanged("AgeRangeEnd");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AgeRangeStart", DbType="SmallInt")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public System.Nullable<System.Int16> AgeRangeStart
        {
            get
            {
                return this._AgeRangeStart;
            }
            set
            {
                if ((this._AgeRangeStart != value))
                {
                    this.SendPropertyChanging();
                    this._AgeRangeStart = value;
                    this.SendPropertyChanged("AgeRangeStart");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BackColor", DbType="Int")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public System.Nullable<int> BackColor
        {
            get
            {
                return this._BackColor;
            }
            set
            {
                if ((this._BackColor != value))
                {
                    this.SendPropertyChanging();
                    this._BackColor = value;
                    this.SendPropertyChanged("BackColor");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(25)")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if ((this._Description != value))
                {
                    this.SendPropertyChanging();
                    this._Description = value;
                    this.SendPropertyChanged("Description");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ForeColor", DbType="Int")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public System.Nullable<int> ForeColor
        {
            get
            {
                return this._ForeColor;
            }
            set
            {
                if ((this._ForeColor != value))
                {
                    this.SendPropertyChanging();
                    this._ForeColor = value;
                    this.SendPropertyChanged("ForeColor");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", DbType="NVarChar(15) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public string ID
        {
            get
            {
                return this._ID;
            }
            set
            {
                if ((this._ID != value))
                {
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InfringementPriceLevelID", DbType="NVarChar(15)")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string InfringementPriceLevelID
        {
            get
            {
                return this._InfringementPriceLevelID;
            }
            set
            {
                if ((this._InfringementPriceLevelID != value))
                {
                    this.SendPropertyChanging();
                    this._InfringementPriceLevelID = value;
                    this.SendPropertyChanged("InfringementPriceLevelID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LoyaltyPointThreshold", DbType="Float NOT NULL")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public double LoyaltyPointThreshold
        {
            get
            {
                return this._LoyaltyPointThreshold;
            }
            set
            {
                if ((this._LoyaltyPointThreshold != value))
                {
                    this.SendPropertyChanging();
                    this._LoyaltyPointThreshold = value;
                    this.SendPropertyChanged("LoyaltyPointThreshold");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MembersInd", DbType="TinyInt")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public System.Nullable<byte> MembersInd
        {
            get
            {
                return this._MembersInd;
            }
            set
            {
                if ((this._MembersInd != value))
                {
                    this.SendPropertyChanging();
                    this._MembersInd = value;
                    this.SendPropertyChanged("MembersInd");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NextPriceLevelID", DbType="NVarChar(15)")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public string NextPriceLevelID
        {
            get
            {
                return this._NextPriceLevelID;
            }
            set
            {
                if ((this._NextPriceLevelID != value))
                {
                    this.SendPropertyChanging();
                    this._NextPriceLevelID = value;
                    this.SendPropertyChanged("NextPriceLevelID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NonMembersInd", DbType="TinyInt")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public System.Nullable<byte> NonMembersInd
        {
            get
            {
                return this._NonMembersInd;
            }
            set
            {
                if ((this._NonMembersInd != value))
                {
                    this.SendPropertyChanging();
                    this._NonMembersInd = value;
                    this.SendPropertyChanged("NonMembersInd");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_rowguid", DbType="UniqueIdentifier NOT NULL")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public System.Guid rowguid
        {
            get
            {
                return this._rowguid;
            }
            set
            {
                if ((this._rowguid != value))
                {
                    this.SendPropertyChanging();
                    this._rowguid = value;
                    this.SendPropertyChanged("rowguid");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ForceBookingPaymentInd", DbType="TinyInt")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public System.Nullable<byte> ForceBookingPaymentInd
        {
            get
            {
                return this._ForceBookingPaymentInd;
            }
            set
            {
                if ((this._ForceBookingPaymentInd != value))
                {
                    this.SendPropertyChanging();
                    this._ForceBookingPaymentInd = value;
                    this.SendPropertyChanged("ForceBookingPaymentInd");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SmartCardReference", DbType="NVarChar(5)")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=14)]
        public string SmartCardReference
        {
            get
            {
                return this._SmartCardReference;
            }
            set
            {
                if ((this._SmartCardReference != value))
                {
                    this.SendPropertyChanging();
                    this._SmartCardReference = value;
                    this.SendPropertyChanged("SmartCardReference");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ConnectNonMembersInd", DbType="TinyInt")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=15)]
        public System.Nullable<byte> ConnectNonMembersInd
        {
            get
            {
                return this._ConnectNonMembersInd;
            }
            set
            {
                if ((this._ConnectNonMembersInd != value))
                {
                    this.SendPropertyChanging();
                    this._ConnectNonMembersInd = value;
                    this.SendPropertyChanged("ConnectNonMembersInd");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ForcePaymentViaConnectInd", DbType="TinyInt")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=16)]
        public System.Nullable<byte> ForcePaymentViaConnectInd
        {
            get
            {
                return this._ForcePaymentViaConnectInd;
            }
            set
            {
                if ((this._ForcePaymentViaConnectInd != value))
                {
                    this.SendPropertyChanging();
                    this._ForcePaymentViaConnectInd = value;
                    this.SendPropertyChanged("ForcePaymentViaConnectInd");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KioskNonMembersInd", DbType="TinyInt")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=17)]
        public System.Nullable<byte> KioskNonMembersInd
        {
            get
            {
                return this._KioskNonMembersInd;
            }
            set
            {
                if ((this._KioskNonMembersInd != value))
                {
                    this.SendPropertyChanging();
                    this._KioskNonMembersInd = value;
                    this.SendPropertyChanged("KioskNonMembersInd");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Initialize()
        {
        }
        
        [global::System.Runtime.Serialization.OnDeserializingAttribute()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }
    }

    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Titles")]
    [global::System.Runtime.Serialization.DataContractAttribute()]
    public class Title : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        
        private MeldaRen.Core.Constants.Gender _Gender;
        
        private string _ID;
        
        private string _Title1;
        
        private System.Guid _rowguid;

        public Title()
        {
            this.Initialize();
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Gender", DbType="TinyInt", CanBeNull=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public MeldaRen.Core.Constants.Gender Gender
        {
            get
            {
                return this._Gender;
            }
            set
            {
                if ((this._Gender != value))
                {
                    this.SendPropertyChanging();
                    this._Gender = value;
                    this.SendPropertyChanged("Gender");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", DbType="NVarChar(15) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string ID
        {
            get
            {
                return this._ID;
            }
            set
            {
                if ((this._ID != value))
                {
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name="Title", Storage="_Title1", DbType="NVarChar(25)")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string Title1
        {
            get
            {
                return this._Title1;
            }
            set
            {
                if ((this._Title1 != value))
                {
                    this.SendPropertyChanging();
                    this._Title1 = value;
                    this.SendPropertyChanged("Title1");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_rowguid", DbType="UniqueIdentifier NOT NULL")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public System.Guid rowguid
        {
            get
            {
                return this._rowguid;
            }
            set
            {
                if ((this._rowguid != value))
                {
                    this.SendPropertyChanging();
                    this._rowguid = value;
                    this.SendPropertyChanged("rowguid");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Initialize()
        {
        }
        
        [global::System.Runtime.Serialization.OnDeserializingAttribute()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }
    }
}
