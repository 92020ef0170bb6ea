using log4net;
using System;
using System.Collections;
using System.Reflection;


namespace PelteLin.NET
{
	/// <summary>
	/// Class to define a mapping to a DB table and operations for objects of a class maintained within a collection. 
    /// Fields of a table are defined by their field defs and their values are stored in objects related to particular records 
    /// of the table. 
	/// </summary>
    public class PelteLinObjects : ArrayList
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		// the class of the obejcts
		public String sObjectname;
		public Type tObjectname;

		// holding local defs of fields and additional actions like dbproperty and querystring
		private SWDataFieldDefs fFieldDefs;

		// obj counters for store action
		private int lastdel = 0;
		private int lastins = 0;
		private int lastupd = 0;

		// these timestamps are to coordinate reading writing and refreshing
		private DateTime fTSread;
		private DateTime fTSrefresh;
		private DateTime fTSstored;
		
		// collection has a parent object which is the FK-basis for readCollFromDB*() operations
		private PelteLinObject fParentObj;

		// holding the last SQl value
		private String fSQL;

		private int listsize = -1;	// closed query arrays shall not be longer than this value
		private int listpos = 0;	// position in the query array, which is longer than limited by listsize
		private int listlen = 0;	// length to read from DB

		private String sSortfield = "";
		private Boolean bSortAscending = true;
		
		private String partQuery = "";	 // query to be run when next or prev parts are called
		private String countQuery = "";	 // analog to query: Query to return obj count for paging management
		private int totalAtParts = -1;   // restrict re-performance of countQuery

		private bool fUseSelection = false;  // fill selection list in collection
		
		private void InitBlock()
		{
		}

        #region Properties
		public  virtual String PartQuery
		{
			set
			{
                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.setPartQuery('" + value + "')...");
                }

				totalAtParts = -1;  // allow repeat countQuery with default count groundset
				this.partQuery = value;
			}
			
			get
			{
				return partQuery;
			}
			
		}
		/// <summary> Set query to query the count of all matching objects.</summary>
		public  virtual String CountQuery
		{
			set
			{
                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.setCountQuery('" + value + "')...");
                }

				this.countQuery = value;
			}
			
			get
			{
				return countQuery;
			}
		}
		public  virtual SWDataFieldDefs FieldDefs
		{
			get
			{
				return fFieldDefs;
			}
			
		}
		public  virtual int Listsize
		{
			set
			{
                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.setListsize(" + value + ")...");
                }

				this.listsize = value;
			}
			
			get
			{
                int iSize;
                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.getListsize()...");
                }

                if (this.listsize >= 0)
                    iSize = this.listsize;
                else
                    iSize = this.Count;
                if (log.IsDebugEnabled)
                {
                    log.Debug("leaving PelteLinObjects.getListsize() returning " + iSize);
                }
                
                return iSize;
			}
			
		}
		public  virtual int Listpos
		{
			set
			{
                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.setListpos(" + value + ")...");
                }

				this.listpos = value;
			}
			
			get
			{
				return listpos;
			}
			
		}
		public  virtual int Listlen
		{
			set
			{
                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.setListlen(" + value + ")...");
                }

				this.listlen = value;
			}
			
			get
			{
				return listlen;
			}
			
		}
		public  virtual String Sortfield
		{
			set
			{
				this.sSortfield = value;
			}
			
			get
			{
				return sSortfield;
			}
			
		}
		public virtual Boolean SortAscending
		{
			set
			{
				this.bSortAscending = value;
			}
			
			get
			{
				return bSortAscending;
			}			
		}
		/// <value> 
		/// returns the into list first visible record index
		/// </value>
		public  virtual int ListposPageStart
		{
			
			get
			{
                int iPS;

                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.getListposPageStart()...");
                }

                if (this.listpos+1 < this.Count)
                    iPS = (this.listpos+1);
                else
                    iPS = this.Count;

                if (log.IsDebugEnabled)
                {
                    log.Debug("leaving PelteLinObjects.getListposPageStart() returning " + iPS);
                }

                return iPS;
			}
			
		}
		/// <value> 
		/// returns the into list first non-visible record index
		/// </value>
		public  virtual int ListposPageEnd
		{
			get
			{
                int iPE;

                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.getListposPageEnd()...");
                }

                if ((this.listpos + this.listlen) < this.Count)
                    iPE = (this.listpos + this.listlen);
                else
                    iPE = this.Count;
                
                if (log.IsDebugEnabled)
                {
                    log.Debug("leaving PelteLinObjects.getListposPageEnd() returning " + iPE);
                }

                return iPE;
			}
			
		}
		/// <value> 
		/// true if page's bottom was reached, false else
		/// </value>
		public  virtual bool EndReached
		{			
			get
			{
                Boolean bEnd;
                
                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.isEndReached()...");
                }
				
                bEnd = (this.ListposPageEnd == this.Count);

                if (log.IsDebugEnabled)
                {
                    log.Debug("leaving PelteLinObjects.isEndReached() returning " + bEnd);
                }

                return bEnd;
			}
			
		}
		/// <value> 
		/// true if page's top was reached, false else
		/// </value>
		public  virtual bool AtStart
		{
			get
			{
                Boolean bStart;
                
                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.isAtStart()...");
                }
				
                bStart = (this.listpos == 0);

                if (log.IsDebugEnabled)
                {
                    log.Debug("leaving PelteLinObjects.isAtStart() returning " + bStart);
                }

                return bStart;
			}
			
		}

		/// <value> 
		/// true if page's top was reached during the sub-page-wise reading, false else
		/// </value>
		public virtual bool AtStartPart
		{
			get
			{
                Boolean bStart;
                
                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.isAtStartPart()...");
                }
				
                bStart = (this.listpos == 0);

                if (log.IsDebugEnabled)
                {
                    log.Debug("leaving PelteLinObjects.isAtStartPart() returning " + bStart);
                }

                return bStart;
			}
			
		}
		public  virtual int MaxIdx
		{
			get
			{
				int iMax = -1;
                for (int i = 0; i < Count; i++)
                {
                    if (((PelteLinObject)this[i]).Index > iMax)
                       iMax = ((PelteLinObject)this[i]).Index;
                }
				return iMax;
			}
			
		}
		public  virtual int LastDel
		{
			get
			{
				return lastdel;
			}
			
		}
		public  virtual int LastIns
		{
			get
			{
				return lastins;
			}
			
		}
		public  virtual int LastUpd
		{
			get
			{
				return lastupd;
			}
			
		}
		public  virtual int LastModified
		{
			get
			{
				return lastdel + lastins + lastupd;
			}
			
		}
		public  virtual int RealSize
		{
			get
			{
                int iRanz;
                PelteLinObject obj;

                if (log.IsDebugEnabled)
                {
                    log.Debug("called PelteLinObjects.getRealSize()...");
                }

				iRanz = 0;
                for (int i = 0; i < Count; i++)
                {
                    obj = (PelteLinObject)this[i];
					if (obj.State != PelteLinObject.SW_ST_DELETED && obj.State != PelteLinObject.SW_ST_DELNEW)
                        iRanz++;
                }

                if (log.IsDebugEnabled)
                {
                    log.Debug("leaving PelteLinObjects.getRealSize() returning " + iRanz);
                }
                
                return iRanz;
			}
			
		}
        #endregion

		// ------- construction  ------------------------------------------------------

		public PelteLinObjects(System.String theObjectname)
		{
            InitBlock();
			this.sObjectname = theObjectname;
			this.fFieldDefs = new SWDataFieldDefs();
			this.fTSread = new DateTime(0);
			this.fTSrefresh = new DateTime(0);
			this.fTSstored = new DateTime(0);
			this.fSQL = "";
			this.fParentObj = null;
			this.fUseSelection = false;
		}
        public PelteLinObjects(System.Type theObjectname)
        {
            InitBlock();
            this.tObjectname = theObjectname;
            this.fFieldDefs = new SWDataFieldDefs();
            this.fTSread = new DateTime(0);
            this.fTSrefresh = new DateTime(0);
            this.fTSstored = new DateTime(0);
            this.fSQL = "";
            this.fParentObj = null;
            this.fUseSelection = false;
        }
        /// <summary>This method create a new instance of the classType</summary>
        /// <remarks>
        /// The parameterless constructor of the classType is used. If the type has no public
        /// constructor or none without parameters, an exception is thrown.
        /// </remarks>
        public Object CreateNewInstance( Type classType )
        {
            Object objectRef = null;
            Type[] objectTypes = new Type[0];   // fake array
            ConstructorInfo[] cinfo = null;
            ConstructorInfo oci = null;

            cinfo = classType.GetConstructors();
            if (cinfo.Length == 0)
                throw new UnauthorizedAccessException();
            
            for(int i=0; i < cinfo.Length; i++)
            {
                ParameterInfo[] pinfo = cinfo[i].GetParameters();
                if (pinfo.Length == 0)
                {
                    // found a constructor. use it
                    oci = classType.GetConstructor( objectTypes );
                    objectRef = oci.Invoke( new object[0] );
                    break;
                }

                if (i == (cinfo.Length-1))
                    throw new MethodAccessException();
            }
            return objectRef;
        }

        /// <summary> Read all records matching SQL. This method is a general read function to fill a
        /// collection either including a FK-binding or not. </summary>
        /// <param name="dbp">Data about one DB connection.
        /// </param>
        /// <param name="sDoSQL">SQL to use for reading.
        /// </param>
        /// <returns> 
        /// Returns true on success else on DB error false.
        /// </returns>
        public  virtual bool readCollFromDB(SJDBProperty dbp, System.String sDoSQL)
		{
            SJQuery ds;		// DB object		
            Boolean bRanz, bRanz2;
			PelteLinObject obj;
            Type objType;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.readCollFromDB('" + sDoSQL + "')...");
            }

            // return value is getting false if an error occurs
            bRanz = false;

            if (dbp == null)
            {
                log.Error(" readCollFromDB() dbp is null!");
            }
            else
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug(" readCollFromDB() dbp is not null!");
                }
            }

            // flush old data before refreshing
            this.Clear();

			ds = dbp.SJQuery;
            if (ds == null)
            {
                log.Error(" readCollFromDB() SJQuery is null!");
            }

			try
			{
                this.fSQL = sDoSQL;

                ds.SQL = this.fSQL;
		        ds.open();
                if (log.IsDebugEnabled)
                {
				    log.Debug(" readCollFromDB() query open.");
                }

                bRanz2 = false;
                while (ds.ResultSet.Read())
                {
                    if (log.IsDebugEnabled)
                    {
                        log.Debug(" sObjectname is '" + sObjectname + "'");
                    }

                    if (tObjectname != null)
                    {
                        objType = tObjectname;
                    }
                    else
                    {
                        objType = Type.GetType(sObjectname, true);
                    }
                    obj = (PelteLinObject) CreateNewInstance(objType);
                    obj.initObject( this, Count );
                    if (obj.readFromRecord( dbp, ds.ResultSet ) == false)
                        bRanz2 = true;

                    this.Add( obj );
                }

                if (log.IsDebugEnabled)
                {
                    log.Debug(" readCollFromDB() has read " + Convert.ToString(this.Count) + " objects.");
                }

                fTSread = DateTime.Now;
                fTSstored = new DateTime(0);
				bRanz = !bRanz2;
			}
			catch (Exception e)
			{
                log.Error("Error in PelteLinObjects::readCollFromDB: " + e.Message, e);
                if (ds != null)
                {
                    log.Error(" used statement: '" + ds.SQL + "'");
                }
                bRanz = false;
			}

            if (ds != null)
            {
                ds.setFree();
            }

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving readCollFromDB() returning " + bRanz);
            }

			return bRanz;
		}

        /// <summary> Read count of all records that would be returned by current SQL without respect to paging group starting and entry count</summary>
		public  virtual int getTotalRecords( SJDBProperty dbp )
		{
            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.getTotalRecords()...");
            }

			if (totalAtParts < 0) 
			{
				if (countQuery != null && !"".Equals( countQuery ) )
				{
					try 
					{
                        log.Debug("getTotalRecords now executes count query....");
						totalAtParts = dbp.getInt( countQuery, "anz" );
					}
					catch (Exception e)
					{
                        log.Error("Error in PelteLinObjects::getTotalRecords: " + e.Message, e);
						return 0;
					}
				}
				else 
				{
					// it is an error to call this method while there was no countQuery set
                    log.Warn("  getTotalRecords has no countQuery");
					totalAtParts = 0;
				}
			}

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObjects.getTotalRecords() returning " + totalAtParts);
            }

			return totalAtParts;
		}

		/// <summary> Read a group of records starting at records pos limited by cnt. Depend pos and cnt on results of getTotalRecords(). </summary>
		public  virtual bool readPartFromDB( SJDBProperty dbp, int pos, int cnt)
		{
            SJQuery ds;		// DB object		
			Boolean bRanz, bRanz2;
			PelteLinObject obj;
			Type t;

            if (log.IsDebugEnabled)
    			log.Debug("called PelteLinObjects.readPartFromDB(pos="+pos+", cnt="+cnt+")...");
			
			// return value is getting false if an error occurs
			bRanz = false;
			
			// always touch the first record to avoid headaches with oracle rownum
			if (pos == 0)	pos = 1;
			
			// flush old data before refreshing
			base.Clear();
			
			ds = dbp.SJQuery;
            if (ds == null)
            {
                log.Error(" readPartFromDB() SJQuery is null!");
            }
			
			try
			{
				if ("".Equals(partQuery))
				{
					throw new PelteLinException("readPartFromDB: no query set.");
				}

				this.fSQL = "select * from (select a.*, rownum r from (" + partQuery + ") a where rownum < " + (pos+cnt) + ") b where r >= " + pos;

				ds.SQL = this.fSQL;
				ds.open();
                if (log.IsDebugEnabled)
                {
                    log.Debug(" readPartFromDB() query open: '" + fSQL + "'");
                }
				
				bRanz2 = false;
				while (ds.ResultSet.Read())
				{
					if (tObjectname != null)
					{
						t = tObjectname;
					}
					else
					{
						t = Type.GetType(sObjectname);
					}
					obj = (PelteLinObject)CreateNewInstance(t);
                    obj.initObject(this, Count);
					if (obj.readFromRecord( dbp, ds.ResultSet ) == false)
						bRanz2 = true;
						
					this.Add(obj);
				}
                
                if (log.IsDebugEnabled)
                {
                    log.Debug(" readPartFromDB() has read " + Convert.ToString(this.Count) + " objects.");
                }

                fTSread = DateTime.Now;
				fTSstored = new DateTime(0);
				bRanz = !bRanz2;
			}
			catch (Exception e)
			{
                log.Error("Error in PelteLinObjects::readPartFromDB: " + e.Message, e);
                if (ds != null)
                {
                    log.Error(" used statement: '" + ds.SQL + "'");
                }
			}
			
            if (ds != null)
            {
                ds.setFree();
            }

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving readPartFromDB() returning " + bRanz);
            }

            return bRanz;
		}
		
        /// <summary> Read a group of records as usually but also prepare statements for following part readings. </summary>
		public  virtual bool readCollFromDBasPart( SJDBProperty dbp, System.String partQry, System.String countQry)
		{
            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.readCollFromDBasPart('" + partQry + "', '" + countQry + "')...");
            }

			PartQuery = partQry;
			CountQuery = countQry;
			listpos = 0;

			return readPartFromDB( dbp, listpos, listlen );
		}

		/// <summary> Find an object within this collection which is NOT deleted and has the given ID</summary>
        public  virtual PelteLinObject findObjectByID( System.String sID )
		{
            PelteLinObject objRanz;
            int i;
            
            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.findObjectByID('" + sID + "')...");
            }

			objRanz = null;

			i = 0;
 			while (i < Count)
			{
                if ( ((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELETED && ((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELNEW)
                {
                    if (((PelteLinObject)this[i]).Fields.ID.Equals( sID ))
                    {
                        objRanz = (PelteLinObject)this[i];
                        break;
                    }
                }
                i++;
			}

            if (log.IsDebugEnabled)
            {
                if (objRanz == null)
                {
                    log.Debug("PelteLinObjects.findObjectByID found none.");
                }
                else
                {
                    log.Debug("PelteLinObjects.findObjectByID found an object.");
                }
            }

            return objRanz;
		}
		
		/// <summary> Search for an object and return its reference</summary>
		public  virtual PelteLinObject findObject( PelteLinObject obj )
		{
            PelteLinObject objRanz;
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.findObject()...");
            }

			objRanz = null;

			i = 0;
			while (i < Count)
			{
				if (this[i]==obj)
				{
					objRanz = (PelteLinObject)this[i];
					break;
				}
				i++;
			}

            if (log.IsDebugEnabled)
            {
                if (objRanz == null)
                {
                    log.Debug("PelteLinObjects.findObject found none.");
                }
                else
                {
                    log.Debug("PelteLinObjects.findObject found an object.");
                }
            }

			return objRanz;
		}
		
		/// <summary> Read a group of records with common baseline. </summary>
		public  virtual bool readPagingFromDB( SJDBProperty dbp, int pos, int cnt, System.String tablename, System.String order, System.String where_with_where)
		{
            SJQuery ds;		// DB object
			Boolean bRanz, bRanz2;
			PelteLinObject obj;
            Type t;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.readPagingFromDB(pos=" + pos + ", cnt=" + cnt + ", tablename=" + tablename + ", order=" + order + ", where=" + where_with_where + "...");
            }

			// return value is getting false if an error occurs
			bRanz = false;
			
			// always touch the first record to avoid headaches with oracle rownum
			if (pos == 0)	pos = 1;
			
			// flush old data before refreshing
			this.Clear();
			
			ds = dbp.SJQuery;
            if (ds == null)
            {
                log.Error(" readPagingFromDB() SJQuery is null!");
            }
						
			try
			{
				this.fSQL = "WITH Ordered AS (SELECT ROW_NUMBER() OVER (ORDER BY " + order + ") AS RowNumber, * FROM " + tablename + " " + where_with_where + ")"
				                        + "SELECT * FROM Ordered WHERE RowNumber between " + pos + " and " + (pos+cnt-1) + ";";
				
				ds.SQL = this.fSQL;                
				ds.open();
                if (log.IsDebugEnabled)
                {
                    log.Debug(" readPagingFromDB() query open: '" + fSQL + "'");
                }
				
				bRanz2 = false;
				while (ds.ResultSet.Read())
				{
					if (tObjectname != null)
					{
						t = tObjectname;
					}
					else
					{
						t = Type.GetType(sObjectname, true);
					}
					obj = (PelteLinObject)CreateNewInstance(t);
                    obj.initObject(this, Count);
					if (obj.readFromRecord( dbp, ds.ResultSet ) == false)
						bRanz2 = true;
						
					this.Add(obj);
				}

                if (log.IsDebugEnabled)
                {
                    log.Debug(" readPagingFromDB() has read " + Convert.ToString(this.Count) + " objects.");
                }

                fTSread = DateTime.Now;
                fTSstored = new DateTime(0);
                bRanz = !bRanz2;
			}
			catch (Exception e)
			{
                log.Error("Error in PelteLinObjects::readPagingFromDB: " + e.Message, e);
                if (ds != null)
                {
                    log.Error(" used statement: '" + ds.SQL + "'");
                }
			}

            if (ds != null)
            {
                ds.setFree();
            }
            
            if (log.IsDebugEnabled)
            {
                log.Debug("leaving readPagingFromDB() returning " + bRanz);
            }

            return bRanz;
		}

		/// <summary> 
        /// Search for an object with vales defined by param
		/// </summary>
		public  virtual PelteLinObject findObjectByVal( System.String sField, System.String sVal )
		{
            PelteLinObject objRanz;
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.findObjectByVal(field='" + sField + "', value='" + sVal + "')...");
            }

			objRanz = null;
			i = 0;
			while (i < Count)
			{
                if (((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELETED && ((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELNEW)
                {
                    if (((PelteLinObject)this[i]).getFieldByName(sField).AsString.Equals(sVal))
                    {
                        objRanz = (PelteLinObject)this[i];
                        break;
                    }
                }

				i++;
			}

            if (log.IsDebugEnabled)
            {
                if (objRanz == null)
                {
                    log.Debug("PelteLinObjects.findObjectByVal found none.");
                }
                else
                {
                    log.Debug("PelteLinObjects.findObjectByVal found an object.");
                }
            }

			return objRanz;
		}

		/// <summary> Search for an object and return its reference with the given index</summary>
        public virtual PelteLinObject findObjectByIndex( int idx )
		{
            PelteLinObject objRanz;
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.findObjectByIndex(" + idx + ")...");
            }

			objRanz = null;

			i = 0;
			while (i < Count)
			{
                if (((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELETED && ((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELNEW)
                {
                    if (((PelteLinObject)this[i]).Index == idx)
                    {
                        objRanz = (PelteLinObject)this[i];
                        break;
                    }
                }

                i++;
			}

            if (log.IsDebugEnabled)
            {
                if (objRanz == null)
                {
                    log.Debug("PelteLinObjects.findObjectByIndex found none.");
                }
                else
                {
                    log.Debug("PelteLinObjects.findObjectByIndex found an object.");
                }
            }

			return objRanz;
		}

        /// <summary> Search for the upper next existing object and return its reference</summary>
		public virtual PelteLinObject findObjectByIndexNext( int idx )
		{
            PelteLinObject objRanz;
            PelteLinObject objHelp;
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.findObjectByIndexNext(" + idx + ")...");
            }
            objRanz = null;

			i = 0;
			while (i < Count)
			{
                if (((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELETED && ((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELNEW)
                {
                    if (((PelteLinObject)this[i]).Index > idx)
                    {
                        objRanz = (PelteLinObject)this[i];
                        break;
                    }
                }
                i++;
			}

            if (objRanz == null)
            {
                for (i = idx - 1; i >= 0; i--)
                {
                    objHelp = findObjectByIndex( i );
                    if (objHelp != null)
                    {
                        objRanz = objHelp;
                        break;
                    }
                }
            }
            
            if (log.IsDebugEnabled)
            {
                if (objRanz == null)
                {
                    log.Debug("PelteLinObjects.findObjectByIndexNext found none.");
                }
                else
                {
                    log.Debug("PelteLinObjects.findObjectByIndexNext found an object.");
                }
            }

			return objRanz;
		}

        /// <summary> Commit modification made on objects to DB</summary>
        public  virtual bool storeCollInDB(SJDBProperty dbp)
		{
            bool bRanz;
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.storeCollInDB()...");
            }
			
            // sequential removal is pretty time costly and fail prone. store is used for this action, all corresponding data are removed in
            // an own step after sequential insert and update.
			bRanz = true;
			lastdel = 0;
			lastins = 0;
			lastupd = 0;
			
			try
			{
                if (log.IsDebugEnabled)
                {
                    log.Debug(" now storing necessary items out of " + Convert.ToString(this.Count));
                }

				for (i = 0; i < Count; i++)
				{
                    bRanz = ((PelteLinObject)this[i]).storeInRecord(dbp) && bRanz;
				}

				fTSstored = DateTime.Now;

                if (log.IsDebugEnabled)
                {
                    log.Debug(" Results --> out of " + Convert.ToString(this.Count) + ": inserted=" + lastins + ", updated=" + lastupd + ", deleted=" + lastdel);
                }

				// delete objects to be deleted
				removeDeleted();
			}
			catch (Exception e)
			{
                log.Error("Error in PelteLinObjects.storeCollInDB.", e);
				bRanz = false;
			}

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObjects.storeCollInDB() returning " + bRanz);
            }

			return bRanz;
		}
		
		/// <summary> verify existence of passed object within collection</summary>
        public  virtual bool isInCollAndNotDeleted( PelteLinObject obj )
		{
            bool bRanz;
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.isInCollAndNotDeleted()...");
            }

			bRanz = false;
			for (i = 0; i < Count; i++)
			{
				if (this[i]==obj)
				{
                    if (((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELETED && ((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELNEW)
					{
						bRanz = true;
					}
					break;
				}
			}

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObjects.isInCollAndNotDeleted() returning " + bRanz);
            }

            return bRanz;

        }
		
		/// <summary> Call store to remove deleted objects. </summary>
        public  virtual bool deleteObject(SJDBProperty dbp, PelteLinObject obj)
		{
            bool bRanz;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.deleteObject()...");
            }

			bRanz = true;
			try
			{
				switch (obj.State)
				{
					case PelteLinObject.SW_ST_NEW:
                        log.Debug("Object to delete is new...");
						Remove(obj);
						break;
					
					case 0:
						obj.State = PelteLinObject.SW_ST_DELETED;
						if ( storeCollInDB(dbp) == false ) 
						{
							log.Error("Saving data after deletion failed.");
							bRanz = false;
						}
						else if (obj.State == PelteLinObject.SW_ST_DELNEW)
						{
							log.Debug("Remove deleted object from collection...");
							Remove(obj);
						}
						break;
					
					case PelteLinObject.SW_ST_DELETED:
					case PelteLinObject.SW_ST_DELNEW:
						log.Info("Object already deleted...");
						break;
				}
			}
			catch (Exception e)
			{
                log.Error("Error in PelteLinObjects::deleteObject.", e);
				bRanz = false;
			}

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObjects.deleteObject() returning " + bRanz);
            }

            return bRanz;

        }
		
		/// <summary> physically remove deleted objects from arraylist. </summary>
        public  virtual void removeDeleted()
		{
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.removeDeleted()...");
            }
			
            for (i = 0; i < Count; )
			{
                if (((PelteLinObject)this[i]).State == PelteLinObject.SW_ST_DELNEW)
				{
					RemoveAt(i);
					// no increment here, RemoveAt moves the next item to this position
				}
				else
					i++;
			}
		}		
		
		/// <summary> Store value of passed field to all objects within the collection</summary>
        public  virtual void integrateToFamily(System.String sFieldname, System.String sVal)
		{
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.integrateToFamily(field='" + sFieldname + "', value='" + sVal + "')...");
            }

            for (i = 0; i < Count; i++)
            {
                if (!((PelteLinObject)this[i]).getFieldByName(sFieldname).AsString.Equals(sVal))
                {
                    ((PelteLinObject)this[i]).getFieldByName(sFieldname).putAsString(sVal);
                    ((PelteLinObject)this[i]).setChanged(true);
                }
            }
		}
		
		/// <summary> Store value of passed field to all objects within the collection</summary>
        public  virtual void integrateToFamily(System.String sFieldname1, System.String sVal1, System.String sFieldname2, System.String sVal2)
		{
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.integrateToFamily(field1='" + sFieldname1 + "', value1='" + sVal1 + "', field2='" + sFieldname2 + "', value2='" + sVal2 + "')...");
            }

            for (i = 0; i < Count; i++)
            {
                if (!((PelteLinObject)this[i]).getFieldByName(sFieldname1).AsString.Equals(sVal1) || !((PelteLinObject)this[i]).getFieldByName(sFieldname2).AsString.Equals(sVal2))
                {
                    ((PelteLinObject)this[i]).getFieldByName(sFieldname1).putAsString(sVal1);
                    ((PelteLinObject)this[i]).getFieldByName(sFieldname2).putAsString(sVal2);
                    ((PelteLinObject)this[i]).setChanged(true);
                }
            }
		}
		
		/// <summary> Mark all objects within the collection as selected</summary>
        public  virtual void selectAll()
		{
            int i;
			
            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.selectAll()...");
            }
            
            for (i = 0; i < Count; i++)
            {
                ((PelteLinObject)this[i]).Selected = true;
            }
		}
		
		/// <summary> Mark all objects within the collection as unselected</summary>
        public  virtual void unselectAll()
		{
            int i;
			
            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.unselectAll()...");
            }
            
            for (i = 0; i < Count; i++)
			{
				((PelteLinObject)this[i]).Selected = false;
			}
		}
		
		/// <summary> 
        /// Returns the index of the first record within the total set of records. Based on database operations.
		/// </summary>
        public  virtual int getListposPageStartPart( SJDBProperty dbp )
		{
            int iPS;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.getListposPageStartPart()...");
            }
			
            if ((listpos + 1) < getTotalRecords( dbp ))
                iPS = (listpos + 1);
			else
                iPS = getTotalRecords(dbp);

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObjects.getListposPageStartPart() returning " + iPS);
            }

			return iPS;
		}
		
		/// <summary> 
        /// Returns the index of the limiting record (first no more included) within the total set of records. 
        /// There is potentially one record less returned than -Listlen. Based on database operations. 
		/// </summary>
        public  virtual int getListposPageEndPart( SJDBProperty dbp )
		{
            int iPE;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.getListposPageEndPart()...");
            }
			
            if ((listpos + listlen) < getTotalRecords( dbp ))
                iPE = (listpos + listlen);
			else
                iPE = getTotalRecords(dbp);

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObjects.getListposPageEndPart() returning " + iPE);
            }
			
			return iPE;
		}
		
		/// <summary> 
		/// true if set's bottom was reached, false else based on databse operations.
		/// </summary>
        public  virtual bool isEndReachedPart( SJDBProperty dbp )
		{
            Boolean bEnd;
                
            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.isEndReachedPart()...");
            }

            bEnd = (getListposPageEndPart( dbp ) == getTotalRecords( dbp ));

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObjects.isEndReachedPart() returning " + bEnd);
            }
			
            return bEnd;
		}
		
		/// <summary> 
		/// Advance pointers within the set to display next records. Based on object operations.
		/// </summary>
        public  virtual bool nextParts()
		{
            bool bRanz;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.nextParts()...");
            }
			
            bRanz = false;
			if (listpos + listlen < Listsize)
			{
				listpos = listpos + listlen; bRanz = true;
			}
			if (listpos >= Listsize)
			{
				listpos = Listsize - listlen;
			}

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObjects.nextParts() returning " + bRanz);
            }

            return bRanz;
		}
		
		/// <summary> 
		/// Set back pointers within the set to display previous records. Based on object operations.
		/// </summary>
        public  virtual bool prevParts()
		{
            bool bRanz;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.prevParts()...");
            }
			
            bRanz = false;
			if (listpos > 0)
			{
				listpos = listpos - listlen; bRanz = true;
			}
			if (listpos < 0)
			{
				listpos = 0;
			}

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObjects.prevParts() returning " + bRanz);
            }

            return bRanz;
		}
		
		/// <summary> 
		/// Advance pointers within the set to display next records and read the next page  within one step.
		/// </summary>
        public  virtual bool loadNextParts( SJDBProperty dbp )
		{
            bool bRanz;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.loadNextParts()...");
            }
			
            bRanz = false;
			if (listpos + listlen < getTotalRecords(dbp))
			{
				listpos = listpos + listlen;
			}
			if (listpos >= getTotalRecords(dbp))
			{
				listpos = getTotalRecords(dbp) - listlen;
			}
			try
			{
				bRanz = readPartFromDB( dbp, listpos + 1, listlen );
			}
			catch (Exception e)
			{
				log.Error("loadNextParts failed.", e);
			}

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObjects.loadNextParts() returning " + bRanz);
            }

			return bRanz;
		}		
		
		/// <summary> 
		/// Set back pointers within the set to display previous records and read the next page within one step.
		/// </summary>
        public  virtual bool loadPrevParts(SJDBProperty dbp)
		{
            bool bRanz;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.loadPrevParts()...");
            }
			
            bRanz = false;
			if (listpos > 0)
			{
				listpos = listpos - listlen;
			}

			if (listpos < 0)
			{
				listpos = 0;
			}
			try
			{
				bRanz = readPartFromDB( dbp, listpos + 1, listlen );
			}
			catch (Exception e)
			{
				log.Error("loadPrevParts failed.", e);
			}

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObjects.loadPrevParts() returning " + bRanz);
            }

            return bRanz;
		}
		
		/// <summary> 
		/// Increment Delete counter on instance level
		/// </summary>
        public  virtual void  addDel()
		{
			lastdel = lastdel + 1;
		}
		
		/// <summary> 
		/// Increment Insert counter on instance level
		/// </summary>
        public  virtual void  addIns()
		{
			lastins = lastins + 1;
		}
		
		/// <summary> 
		/// Increment Update counter on instance level
		/// </summary>
        public  virtual void  addUpd()
		{
			lastupd = lastupd + 1;
		}		
		
		/// <summary> 
        /// Set all objects to consequent: new. So this method is appropriate when all items should be stored new in db.
		/// </summary>
        public  virtual void  setAllNew()
		{
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.setAllNew()...");
            }
			
            for (i = 0; i < Count; i++)
			{
                if (((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELETED && ((PelteLinObject)this[i]).State != PelteLinObject.SW_ST_DELNEW)
				{
                    ((PelteLinObject)this[i]).State = PelteLinObject.SW_ST_NEW;
				}
			}
		}
		
		/// <summary> 
		/// Set all objects to consequent: deleted. So this method is appropriate prior to perform a storeCollInDB operation
		/// </summary>
        public  virtual void  setAllDel()
		{
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("called PelteLinObjects.setAllDel()...");
            }
			
            for (i = 0; i < Count; i++)
			{
				switch (((PelteLinObject)this[i]).State)
				{
					case PelteLinObject.SW_ST_NEW: 
					case PelteLinObject.SW_ST_DELNEW:
						((PelteLinObject)this[i]).State = PelteLinObject.SW_ST_DELNEW;
						break;
						
					default: 
						((PelteLinObject)this[i]).State = PelteLinObject.SW_ST_DELETED;
						break;							
				}
			}
		}

        public  virtual void logObjects( bool showOrg )
		{
			if (Count > 0)
			{
				log.Info("Logging all " + Count + " objects of " + FieldDefs.Tablename + 
				                   "\n---------------------------");
				for (int i = 0; i < Count; i++)
				{
				    log.Info("  item no " + i + ": ");
				    if (this[i] != null)
				    {
				        ((PelteLinObject)this[i]).logObject( showOrg );
				    }
				    else
				    {
				        log.Info("   object is null!");
				    }
                }
            }
			else
			{
  			    log.Info("No items of " + FieldDefs.Tablename);
			}
        }

	}
}
