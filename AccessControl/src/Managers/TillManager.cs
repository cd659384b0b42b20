/*
 * Maps till data between the application models and the data-layer transport types. Every method
 * works through the lazily created TillData object. Reads copy the transport rows into model
 * objects field by field. Writes copy models back into transport objects and call the data layer.
 * SaveAs reuses GetTillDetail and Save to copy an existing till's items onto a new till. Each
 * mapping copies a fixed set of fields, so a field added to a model must also be added to the
 * matching copy loop to be carried across.
 */
using System;
using System.Collections.Generic;
using AccessControl.Core;
using AccessControl.Helpers;
using AccessControl.Models;
using AccessControl.Requests;
using AccessControl.ResponseTypes;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Business;
using Till = AccessControl.Models.Till;
using SiteGroup = AccessControl.Models.SiteGroup;

namespace AccessControl.Managers
{
    internal class TillManager : ITillManager
    {
        internal ISites SiteGroupData;
        internal ITill tillData;
        /// <summary>
        /// On first read, creates the data-layer till object when none has been set. The setter
        /// replaces it, and every method here then uses the replacement.
        /// </summary>
        internal ITill TillData
        {
            get
            {
                if (tillData == null)
                {
                    tillData = new MeldaRen.Core.Buisness.Till();
                }
                return tillData;
            }
            set
            {
                tillData = value;

            }
        }
        internal string AppId { get; set; }
        /// <summary>
        /// Thrown by Save when a new till (isEdited false) has a name that already exists.
        /// </summary>
        internal const string errorMsg = "Till by this name already exists.Please modify the name.";
        internal DateTime now = DateTime.MinValue;
        /// <summary>
        /// Setting now to any value other than DateTime.MinValue fixes what Now returns. MinValue,
        /// the field's default, means the current clock time is used.
        /// </summary>
        internal DateTime Now { get { return now != DateTime.MinValue ? now : DateTime.Now; } set { now = value; } }

        public TillManager(DatabaseContext databaseContext, string appId)
        {
            this.AppId = appId;
        }

        /// <summary>
        /// Copies every transport row into a TillDetail, including its TillItemTypeId.
        /// </summary>
        public TillResponse GetTillDetail(int tillId, string tillName, string siteId, bool isConfig = true, string deviceType = "desktop")
        {
             // Only TillItemDetail is filled on the response. Description comes from the
             // transport's ItemDesc, and the Till back-reference on each TillDetail is left unset.
             // An empty source gives an empty list.
             ITill objTillData = this.TillData;
            TillResponse response = new TillResponse();
            
            System.Collections.Generic.List<MeldaRen.Core.Transport.TillDetail> tillItems = objTillData.GetTillDetail(tillId, tillName);
            
            AccessControl.Models.TillDetail startTillDetail = null;
            List<TillDetail> listTIllDetail = new List<TillDetail>();
            foreach (MeldaRen.Core.Transport.TillDetail TillItem in tillItems)
            {
                 startTillDetail = new TillDetail
                    {
                        Col = TillItem.Col,
                        ColSize = TillItem.ColSize,
                        Id = TillItem.Id,
                        IsLookup = TillItem.IsLookup,
                        IsItem = TillItem.IsItem,
                        PresentationType = TillItem.PresentationType,
                        Row = TillItem.Row,
                        RowSize = TillItem.RowSize,
                        WidgetType = TillItem.WidgetType,
                        TillItemTypeName = TillItem.TillItemTypeName,
                        TillItemTypeDescription = TillItem.TillItemTypeDescription,
                        TillItemTypeId = TillItem.TillItemTypeId,
                        WidgetTypeId = TillItem.WidgetTypeId,
                        PresentationTypeId = TillItem.PresentationTypeId,
                        ValueId = TillItem.ValueId,
                        Description = TillItem.ItemDesc
                    };
                    listTIllDetail.Add(startTillDetail); 
                }
                response.TillItemDetail = listTIllDetail;            
            return response;
            }
       
        /// <summary>
        /// Copies only Description, DeviceTypeId, Id and Name. Device type name, site group and the
        /// flags keep their defaults.
        /// </summary>
        public Till GetTill(int tillId)
        {
            ITill objTillData = this.TillData;
            MeldaRen.Core.Transport.Till till = objTillData.GetTill(tillId);
            return new Till { Description = till.Description, DeviceTypeId = till.DeviceTypeId, Id = till.Id, Name = till.Name };
        }

        /// <summary>
        /// A null or empty source gives an empty list rather than null. Only Id and Description are
        /// copied.
        /// </summary>
        public List<SiteGroup> GetSiteGroups()
        {
            ISites objSiteGroupData = this.SiteGroupData;
            List<MeldaRen.Core.Business.SiteGroup> siteGroup = objSiteGroupData.GetAllSiteGroups();
            List<SiteGroup> lstSiteGrp = new List<SiteGroup>();
            if (siteGroup != null && siteGroup.Count > 0)
            {
                SiteGroup sg;
                foreach (MeldaRen.Core.Business.SiteGroup objSiteGroup in siteGroup)
                {
                    sg = new SiteGroup();
                    sg.Description = objSiteGroup.Description;
                    sg.Id = objSiteGroup.Id;
                    lstSiteGrp.Add(sg);
                }
            }
            return lstSiteGrp;
        }


        /// <summary>
        /// Always asks for Configuration tills. Nine fields are copied, with the transport's
        /// SiteGroup text going into SiteGroupDescription.
        /// </summary>
        public List<Till> FilterTills(string siteGroupId, string deviceTypeName, string description)
        {

            ITill tillData = this.TillData;
            System.Collections.Generic.List<MeldaRen.Core.Transport.Till> tills =
                                tillData.FilterTills(siteGroupId,
                                                     deviceTypeName,
                                                     description,
                                                     MeldaRen.Core.Transport.TillType.Configuration);
            Till objtill = null;
            List<Till> objLsttill = new List<Till>();
            foreach (MeldaRen.Core.Transport.Till tillItem in tills)
            {
                objtill = new Till();
                objtill.Description = tillItem.Description;
                objtill.DeviceTypeId = tillItem.DeviceTypeId;
                objtill.Id = tillItem.Id;
                objtill.Name = tillItem.Name;
                objtill.DeviceTypeName = tillItem.DeviceTypeName;
                objtill.SiteGroupDescription = tillItem.SiteGroup;
                objtill.SiteGroupId = tillItem.SiteGroupId;
                objtill.IsSystem = tillItem.IsSystem;
                objtill.IsDeleted = tillItem.IsDeleted;
               
                objLsttill.Add(objtill);
            }

            return objLsttill;
        }

        /// <summary>
        /// The data-layer call takes siteId first, the reverse of this method's parameters. Only
        /// four fields are mapped, as in GetTill.
        /// </summary>
        public List<Till> GetTills(int deviceTypeId, string siteId)
        {
            ITill objTillData = this.TillData;
            
            System.Collections.Generic.List<MeldaRen.Core.Transport.Till> tills = objTillData.GetTills(siteId, deviceTypeId);
           
            List<Till> listTills = new List<Till>();
            Till objTill;
            foreach (MeldaRen.Core.Transport.Till objTillTransport in tills)
            {
                objTill = new Till
                {
                    Description = objTillTransport.Description,
                    DeviceTypeId = objTillTransport.DeviceTypeId,
                    Id = objTillTransport.Id,
                    Name = objTillTransport.Name
                };
                listTills.Add(objTill);
            }
            return listTills;
        }

        /// <summary>
        /// Asks for Configuration item types and copies seven fields, including IsItem. No
        /// filtering happens here; TillHelper applies the attendance filter afterwards.
        /// </summary>
        public List<TillItemType> GetTillItemTypes()
        {
            ITill objTillData = this.TillData;
            System.Collections.Generic.List<MeldaRen.Core.Transport.TillItemType> tillItemTypes = objTillData.GetTillItemTypes(MeldaRen.Core.Transport.TillType.Configuration);
          
            List<TillItemType> listTilItmTypes = new List<TillItemType>();
            TillItemType objTillItemType;
            foreach (MeldaRen.Core.Transport.TillItemType objTillItmTypeTransport in tillItemTypes)
            {
                objTillItemType = new TillItemType
                {
                    IsLookup = objTillItmTypeTransport.IsLookup,
                    PresentationType = objTillItmTypeTransport.PresentationType,
                    TillItemTypeDescription = objTillItmTypeTransport.TillItemTypeDescription,
                    TillItemTypeId = objTillItmTypeTransport.TillItemTypeId,
                    TillItemTypeName = objTillItmTypeTransport.TillItemTypeName,
                    WidgetType = objTillItmTypeTransport.WidgetType,
                     IsItem =objTillItmTypeTransport.IsItem
                };
                listTilItmTypes.Add(objTillItemType);
 
            }
            return listTilItmTypes;
        }

        /// <summary>
        /// For example, SaveAs(newTill, "Front", ...) loads the items of the till named "Front"
        /// with tillId -1 and saves them under newTill with isEdited false. If newTill.Name already
        /// exists, Save throws errorMsg. A parent with no items, or a null response, leads to
        /// saving the new till with an empty item list.
        /// </summary>
        public bool SaveAs(Till till, string parentTillName, string siteId, int pcID, string userId, ref string errorMessage)
        {
            TillResponse parentTillItems = GetTillDetail(-1, parentTillName, siteId, true, "desktop");
            List<TillDetail> lstParentTillItems = new List<TillDetail>();
            if (parentTillItems != null)
            {
                if (parentTillItems.TillItemDetail != null && parentTillItems.TillItemDetail.Count > 0)
                {
                    lstParentTillItems = parentTillItems.TillItemDetail;
                }
            }
            return this.Save(till, lstParentTillItems, false, siteId, pcID, userId, ref errorMessage);
        }
       
        /// <summary>
        /// The data layer expects userId before pcId, so the last two arguments are swapped here.
        /// </summary>
        public bool Delete(int tillId, string siteId, int pcId, string userId)
        {
            ITill tillData = this.TillData;
            return tillData.Delete( tillId,  siteId, userId, pcId);
        }

        /// <summary>
        /// The name check runs only for new tills. The transport till is always marked as
        /// Configuration type; SiteGroupId and IsDeleted are not copied. Each item's Id,
        /// Description and IsItem are not set on its transport row.
        /// </summary>
        public bool Save(Till till, List<TillDetail> tillItems, bool isEdited, string siteId, int pcID, string userId, ref string errorMessage)
        {

            ITill objTillData = this.TillData;
            
            // The check runs before any mapping, so when it throws nothing has been saved.
            if (!isEdited && objTillData.IsTillAlreadyExist(till.Name))
            {
                throw new Exception(errorMsg);
            }


            List<MeldaRen.Core.Transport.TillDetail> LstTilItems = new List<MeldaRen.Core.Transport.TillDetail>();
            MeldaRen.Core.Transport.TillDetail TilItem;

            MeldaRen.Core.Transport.Till objTill = new MeldaRen.Core.Transport.Till
            {
                Description = till.Description,
                DeviceTypeId = till.DeviceTypeId,
                DeviceTypeName = till.DeviceTypeName,
                Id = till.Id,
                IsSystem = till.IsSystem,
                Name = till.Name,
                SiteGroup = till.SiteGroupDescription,
                TypeInd = MeldaRen.Core.Transport.TillType.Configuration
            };

            // Items keep their order and Row, Col and size values as given; this loop does not
            // check for overlaps or duplicates.
            foreach (TillDetail tItem in tillItems)
            {
                TilItem = new MeldaRen.Core.Transport.TillDetail
                {
                    Col = tItem.Col,
                    ColSize = tItem.ColSize,
                    IsLookup = tItem.IsLookup,
                    PresentationType = tItem.PresentationType,
                    PresentationTypeId = tItem.PresentationTypeId,
                    Row = tItem.Row,
                    RowSize = tItem.RowSize,
                    TillItemTypeDescription = tItem.TillItemTypeDescription,
                    TillItemTypeId = tItem.TillItemTypeId,
                    TillItemTypeName = tItem.TillItemTypeName,
                    ValueId = tItem.ValueId,
                    WidgetType = tItem.WidgetType,
                    WidgetTypeId = tItem.WidgetTypeId
                };
                LstTilItems.Add(TilItem);
            }
            return objTillData.Save(objTill, LstTilItems, siteId, userId, pcID);           
        }

        public bool IsTillAlreadyExist(string tillName)
        {
            ITill objtilldata = this.TillData;            
            return objtilldata.IsTillAlreadyExist(tillName);
        }
    }

}
