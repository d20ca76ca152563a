/*
 * Configures how SheetMaster objects map onto the t_pm_sheet_master table. The constructor names
 * the table, then runs one fluent Property chain for each mapped member. Each chain sets the
 * column name, whether a value is required and a maximum length, and ends with AddToEntityMapping.
 * Every column name here is spelled exactly like its property, so renaming a property means
 * changing both the lambda and the HasColumnName string. After all the chains, the constructor
 * calls AddToEntityMapping on the map itself.
 */
using EVMETOR.Core;
using EVMETOR.Core.Utils;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;
using AlvaTo.Entities.Order;

namespace AlvaTo.Entities.Order
{
      /// <summary>
      /// Derives from EntityMappingConfiguration of SheetMaster, which supplies the Table, Property
      /// and parameterless AddToEntityMapping calls used below; all of the configuration runs
      /// inside the constructor.
      /// </summary>
      public class SheetMasterMap : EntityMappingConfiguration<SheetMaster>
        {
         
            public SheetMasterMap()
            {
                // The table name is a literal string, not derived from the class name, so it must
                // match the database table name exactly.
                this.Table("t_pm_sheet_master");
		        		
		        // sheet_no is the only column marked HasPrimaryKey, so a master row is keyed by
		        // this one value of up to 20 characters. Five columns are required: sheet_no,
		        // db_no, branch_no, approve_flag and oper_id. Every other column is
		        // HasRequired(false).
		        Property( entity => entity.sheet_no)
		        .HasColumnName("sheet_no")
		        .HasRequired(true)
		        .HasMaxLength(20)
				.HasPrimaryKey()
		        .AddToEntityMapping();
		        
		        Property( entity => entity.trans_no)
		        .HasColumnName("trans_no")
		        .HasRequired(false)
		        .HasMaxLength(2)
		        .AddToEntityMapping();
		        
		        // db_no, like the many flag columns below, is limited to a single character, so it
		        // can only hold a one-character code.
		        Property( entity => entity.db_no)
		        .HasColumnName("db_no")
		        .HasRequired(true)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        // branch_no, d_branch_no and branch_flag further down all share the 6-character
		        // limit, so a value taken from one fits in the others.
		        Property( entity => entity.branch_no)
		        .HasColumnName("branch_no")
		        .HasRequired(true)
		        .HasMaxLength(6)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.d_branch_no)
		        .HasColumnName("d_branch_no")
		        .HasRequired(false)
		        .HasMaxLength(6)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.voucher_no)
		        .HasColumnName("voucher_no")
		        .HasRequired(false)
		        .HasMaxLength(20)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.supcust_no)
		        .HasColumnName("supcust_no")
		        .HasRequired(false)
		        .HasMaxLength(8)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.coin_no)
		        .HasColumnName("coin_no")
		        .HasRequired(false)
		        .HasMaxLength(3)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.pay_way)
		        .HasColumnName("pay_way")
		        .HasRequired(false)
		        .HasMaxLength(3)
		        .AddToEntityMapping();
		        
		        // pay_date, oper_date, work_date and valid_date all share a maximum length of 8;
		        // keep them aligned if one changes.
		        Property( entity => entity.pay_date)
		        .HasColumnName("pay_date")
		        .HasRequired(false)
		        .HasMaxLength(8)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.dept_flag)
		        .HasColumnName("dept_flag")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.approve_flag)
		        .HasColumnName("approve_flag")
		        .HasRequired(true)
		        .HasMaxLength(1)
		        .AddToEntityMapping();

		        Property(entity => entity.oper_date)
		        .HasColumnName("oper_date")
		        .HasRequired(false)
		        .HasMaxLength(8)
		        .AddToEntityMapping();
                 
                Property(entity => entity.work_date)
		        .HasColumnName("work_date")
		        .HasRequired(false)
		        .HasMaxLength(8)
		        .AddToEntityMapping();

		        Property(entity => entity.valid_date)
		        .HasColumnName("valid_date")
		        .HasRequired(false)
		        .HasMaxLength(8)
		        .AddToEntityMapping();
		        
		        // order_amt shares the length 9 with sheet_amt, num1 and num2; keep these four
		        // consistent when one of them is changed.
		        Property( entity => entity.order_amt)
		        .HasColumnName("order_amt")
		        .HasRequired(false)
		        .HasMaxLength(9)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.order_status)
		        .HasColumnName("order_status")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        // order_man, oper_id, confirm_man and dept_id all use a 4-character limit, and
		        // only oper_id among them is required.
		        Property( entity => entity.order_man)
		        .HasColumnName("order_man")
		        .HasRequired(false)
		        .HasMaxLength(4)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.oper_id)
		        .HasColumnName("oper_id")
		        .HasRequired(true)
		        .HasMaxLength(4)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.confirm_man)
		        .HasColumnName("confirm_man")
		        .HasRequired(false)
		        .HasMaxLength(4)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.dept_id)
		        .HasColumnName("dept_id")
		        .HasRequired(false)
		        .HasMaxLength(4)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.sale_way)
		        .HasColumnName("sale_way")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.reverse_flag)
		        .HasColumnName("reverse_flag")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        // reverse_sheet, voucher_no and relate_sheet_no use the same 20-character limit as
		        // sheet_no, so a sheet number copied into any of them fits without truncation.
		        Property( entity => entity.reverse_sheet)
		        .HasColumnName("reverse_sheet")
		        .HasRequired(false)
		        .HasMaxLength(20)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.direct_flag)
		        .HasColumnName("direct_flag")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.trans_flag)
		        .HasColumnName("trans_flag")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.acct_flag)
		        .HasColumnName("acct_flag")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        // other1, other2 and other4 allow 255 characters, but other3 allows only 20, so
		        // the four other columns are not interchangeable.
		        Property( entity => entity.other1)
		        .HasColumnName("other1")
		        .HasRequired(false)
		        .HasMaxLength(255)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.other2)
		        .HasColumnName("other2")
		        .HasRequired(false)
		        .HasMaxLength(255)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.other3)
		        .HasColumnName("other3")
		        .HasRequired(false)
		        .HasMaxLength(20)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.sheet_amt)
		        .HasColumnName("sheet_amt")
		        .HasRequired(false)
		        .HasMaxLength(9)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.branch_flag)
		        .HasColumnName("branch_flag")
		        .HasRequired(false)
		        .HasMaxLength(6)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.com_flag)
		        .HasColumnName("com_flag")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.num1)
		        .HasColumnName("num1")
		        .HasRequired(false)
		        .HasMaxLength(9)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.num2)
		        .HasColumnName("num2")
		        .HasRequired(false)
		        .HasMaxLength(9)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.relate_sheet_no)
		        .HasColumnName("relate_sheet_no")
		        .HasRequired(false)
		        .HasMaxLength(20)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.first_cx)
		        .HasColumnName("first_cx")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.rebate_flag)
		        .HasColumnName("rebate_flag")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.mp_flag)
		        .HasColumnName("mp_flag")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.bl_flag)
		        .HasColumnName("bl_flag")
		        .HasRequired(false)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.other4)
		        .HasColumnName("other4")
		        .HasRequired(false)
		        .HasMaxLength(255)
		        .AddToEntityMapping();
                // Runs once, after every column chain has been added, and completes the
                // constructor's configuration; new Property chains belong above it, following the
                // same pattern as the others.
                this.AddToEntityMapping(); 
            } 
       }
}
