-- Schema of the site's database, with the configs that settinghelper reads.
-- The initial admin password is "admin": sysadmin holds md5("admin" + adminhelper's RND_CHARS).
create table eldaria_config (
    cf_key varchar(50) primary key,
    cf_value text
);

create table eldaria_catalog (
    c_id integer primary key autoincrement,
    c_name varchar(100),
    c_slug varchar(100),
    c_index integer default 0,
    c_desc text
);

create table eldaria_source (
    s_id integer primary key autoincrement,
    s_name varchar(200),
    s_url varchar(500),
    s_slug varchar(200),
    s_catalog_id integer default 0,
    s_last_update datetime,
    s_last_get_error datetime,
    s_err_count integer default 0
);

create table eldaria_item (
    i_id integer primary key autoincrement,
    i_source_id integer default 0,
    i_catalog_id integer default 0,
    i_title varchar(500),
    i_summary text,
    i_slug varchar(500),
    i_url varchar(500),
    i_date datetime default (datetime('now', 'localtime')),
    i_view_count integer default 0
);

insert into eldaria_config (cf_key, cf_value) values ('getinterval', '3600000');
insert into eldaria_config (cf_key, cf_value) values ('copyright', 'Copyright © 2026');
insert into eldaria_config (cf_key, cf_value) values ('sitename', 'RSS新闻聚合');
insert into eldaria_config (cf_key, cf_value) values ('sitedesc', '最新的RSS新闻聚合');
insert into eldaria_config (cf_key, cf_value) values ('sysadmin', '72fb84f3e41c422022f19680a92973a7');
