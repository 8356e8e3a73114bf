-- The torberex database, in PostgreSQL's dialect. The program reaches it through the SQL Server
-- stand-in in stubs/. Columns that the forms read by position keep their order: ID first,
-- 单据状态 at index 9 of SellMaster and 10 of PurchaseMaster.

-- T-SQL joins strings with +, as in '%'+@bm+'%'.
create function tsql_concat(text, text) returns text language sql immutable as 'select $1 || $2';
create operator + (leftarg = text, rightarg = text, function = tsql_concat);
-- T-SQL's id of the row just inserted in this session.
create function scope_identity() returns int language sql as 'select lastval()::int';

create table product(
	ID serial primary key,
	编码 varchar(12) not null unique,
	货号 varchar(20),
	品名 varchar(40),
	类别 varchar(20),
	款式 varchar(20),
	颜色 varchar(10),
	尺码 varchar(10),
	供应商 varchar(40),
	成本价 numeric(12,2) not null default 0,
	零售价 numeric(12,2) not null default 0);

-- One row per stock movement; a product's stock is the sum of its rows.
create table productstock(
	ID serial primary key,
	产品编码 varchar(12) not null references product(编码),
	库存数量 int not null);

create table tjd(
	ID serial primary key,
	编码 varchar(12) not null references product(编码),
	原采购价 numeric(12,2),
	现采购价 numeric(12,2),
	库存数量 int,
	调价盈亏 numeric(12,2),
	日期 timestamp);

create table SellMaster(
	ID serial primary key,
	单据号 varchar(20),
	日期 date,
	客户 varchar(40),
	业务员 varchar(20),
	经手人 varchar(20),
	付款方式 varchar(20),
	送货地址 varchar(60),
	备注 varchar(100),
	单据状态 varchar(6) not null default '未记帐');

create table SellDetail(
	ID serial primary key,
	单据ID int not null references SellMaster(ID),
	产品编码 varchar(12) not null references product(编码),
	数量 int not null,
	单价 numeric(12,2) not null);

create table PurchaseMaster(
	ID serial primary key,
	单据号 varchar(20),
	日期 date,
	供应商 varchar(40),
	采购员 varchar(20),
	经手人 varchar(20),
	付款方式 varchar(20),
	发票号 varchar(20),
	运单号 varchar(20),
	备注 varchar(100),
	单据状态 varchar(6) not null default '未记帐');

create table PurchaseDetail(
	ID serial primary key,
	单据ID int not null references PurchaseMaster(ID),
	产品编码 varchar(12) not null references product(编码),
	数量 int not null,
	单价 numeric(12,2) not null);

-- One row per line of a posted sale.
create view ml as
	select d.产品编码, m.单据号, m.日期, p.成本价, d.单价 as 零售价, d.数量,
		(d.单价 - p.成本价) * d.数量 as 毛利, m.备注
	from SellDetail d join SellMaster m on m.ID = d.单据ID join product p on p.编码 = d.产品编码
	where m.单据状态 = '已记帐';

-- Posting: an unposted bill's lines move the stock and the bill becomes 已记帐.
create procedure pro_sell(djid int) language sql as $$
	insert into productstock(产品编码, 库存数量)
		select d.产品编码, -d.数量 from SellDetail d join SellMaster m on m.ID = d.单据ID
		where m.ID = djid and m.单据状态 = '未记帐';
	update SellMaster set 单据状态 = '已记帐' where ID = djid;
$$;

create procedure pro_purchase(djid int) language sql as $$
	insert into productstock(产品编码, 库存数量)
		select d.产品编码, d.数量 from PurchaseDetail d join PurchaseMaster m on m.ID = d.单据ID
		where m.ID = djid and m.单据状态 = '未记帐';
	update PurchaseMaster set 单据状态 = '已记帐' where ID = djid;
$$;

-- Deleting: an unposted bill goes with its lines; a posted one stays.
create procedure pro_delsel(djid int) language sql as $$
	delete from SellDetail where 单据ID in (select ID from SellMaster where ID = djid and 单据状态 = '未记帐');
	delete from SellMaster where ID = djid and 单据状态 = '未记帐';
$$;

create procedure pro_delpurchase(djid int) language sql as $$
	delete from PurchaseDetail where 单据ID in (select ID from PurchaseMaster where ID = djid and 单据状态 = '未记帐');
	delete from PurchaseMaster where ID = djid and 单据状态 = '未记帐';
$$;

-- Purchase-price adjustment: recorded in tjd, and the product's cost becomes the new price.
create procedure pro_tjd(bm varchar, cgj1 numeric, cgj2 numeric, sl int, tjyk numeric, rq timestamp) language sql as $$
	insert into tjd(编码, 原采购价, 现采购价, 库存数量, 调价盈亏, 日期) values (bm, cgj1, cgj2, sl, tjyk, rq);
	update product set 成本价 = cgj2 where 编码 = bm;
$$;
