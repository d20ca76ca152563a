/* 网站用到的系统参数表：安装程序在其中写入 B/S 访问地址（web_serverip, web_supp_serverip） */
if not exists (select * from sysobjects where name = 't_sys_system')
begin
    create table t_sys_system (
        sys_var_id varchar(50) not null primary key,
        sys_var_name varchar(100) null,
        sys_var_value varchar(4000) null,
        is_changed varchar(10) null,
        sys_ver_flag varchar(10) null
    )
end
GO
