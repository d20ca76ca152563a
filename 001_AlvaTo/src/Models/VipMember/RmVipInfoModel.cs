using System;

namespace AlvaTo.Models.VipMember
{
    /// <summary>
    /// 会员卡(t_rm_vip_info)，属性名与表字段一致
    /// </summary>
    public class RmVipInfoModel
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        public virtual string Card_id { get; set; }
        /// <summary>
        /// 源会员卡号
        /// </summary>
        public virtual string Cardid_source { get; set; }
        /// <summary>
        /// 会员卡类型
        /// </summary>
        public virtual string Card_type { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public virtual string vip_name { get; set; }
        /// <summary>
        /// 会员性别
        /// </summary>
        public virtual string vip_sex { get; set; }
        /// <summary>
        /// 折扣比例
        /// </summary>
        public virtual decimal? Vip_tax { get; set; }
        /// <summary>
        /// 会员卡状态
        /// </summary>
        public virtual string card_status { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public virtual string oper_id { get; set; }
        /// <summary>
        /// 修改日期
        /// </summary>
        public virtual DateTime oper_date { get; set; }
        /// <summary>
        /// 会员卡生成日期
        /// </summary>
        public virtual DateTime vip_start_date { get; set; }
        /// <summary>
        /// 会员卡失效日期
        /// </summary>
        public virtual DateTime vip_end_date { get; set; }
        /// <summary>
        /// 使用次数
        /// </summary>
        public virtual int Use_num { get; set; }
        /// <summary>
        /// 累计积分
        /// </summary>
        public virtual decimal Acc_num { get; set; }
        /// <summary>
        /// 已扣积分
        /// </summary>
        public virtual decimal Dec_num { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public virtual string company { get; set; }
        /// <summary>
        /// 学历
        /// </summary>
        public virtual string degree { get; set; }
        /// <summary>
        /// 婚姻
        /// </summary>
        public virtual string marriage { get; set; }
        /// <summary>
        /// 民族
        /// </summary>
        public virtual string nation { get; set; }
        /// <summary>
        /// 血型
        /// </summary>
        public virtual string blood_type { get; set; }
        /// <summary>
        /// 余额(加密保存)
        /// </summary>
        public virtual string residual_amt { get; set; }
        /// <summary>
        /// 卡片流水号
        /// </summary>
        public virtual string card_flowno { get; set; }
        /// <summary>
        /// 身份证号
        /// </summary>
        public virtual string social_id { get; set; }
        /// <summary>
        /// 生日
        /// </summary>
        public virtual DateTime? Birthday { get; set; }
        /// <summary>
        /// 身高
        /// </summary>
        public virtual decimal? Height { get; set; }
        /// <summary>
        /// 体重
        /// </summary>
        public virtual decimal? Weight { get; set; }
        /// <summary>
        /// 生日标记
        /// </summary>
        public virtual string Bth_flag { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        public virtual string Vip_tel { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public virtual string Mobile { get; set; }
        /// <summary>
        /// 邮政编码
        /// </summary>
        public virtual string Vip_zip { get; set; }
        /// <summary>
        /// 住址
        /// </summary>
        public virtual string Vip_add { get; set; }
        /// <summary>
        /// 收入水平
        /// </summary>
        public virtual string Salary_level { get; set; }
        /// <summary>
        /// 喜好
        /// </summary>
        public virtual string Favor { get; set; }
        /// <summary>
        /// 户口所在地
        /// </summary>
        public virtual string Reg_place { get; set; }
        /// <summary>
        /// 居住地
        /// </summary>
        public virtual string Live_place { get; set; }
        /// <summary>
        /// 职务
        /// </summary>
        public virtual string Duty { get; set; }
        /// <summary>
        /// 家庭住址
        /// </summary>
        public virtual string Homeplace { get; set; }
        /// <summary>
        /// 邮件地址
        /// </summary>
        public virtual string Vip_email { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Memo { get; set; }
        /// <summary>
        /// 照片地址
        /// </summary>
        public virtual string Photo_file { get; set; }
        /// <summary>
        /// 卡密码
        /// </summary>
        public virtual string Pass { get; set; }
    }
}
